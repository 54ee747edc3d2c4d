using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

/// <summary>
/// Pooled spell-circle visual; a circle is either auto-spinning from the Inspector or driven by
/// Activate and Reset, and the pool reuses instances rather than destroying them.
/// </summary>
public class CastingCircle : MonoBehaviour
    {
        /// <summary>
        /// Unit size is divided by this, so a unit size of 4 gives a local scale of 1 and 8 gives
        /// 2.
        /// </summary>
        private static Vector3 defaultUnitScale = new Vector3(4f, 4f, 1f);

        public static Color enemyColor = new Color(1f, 0f, 0f, 0.9f);

        public static Color defaultColor = new Color(0.6f, 0.6f, 0.6f);

        public static Color enemyColorDim = new Color(1f, 0f, 0f, 0.75f);

        private Animator anim;

        private Image[] castingCircleImages;

        private GameObject parentObject = null;

        private Transform parentTransform = null;

        /// <summary>
        /// Disables the CastingCircle when the parent gameobject is inactive or missing
        /// Note: This value is always reset to true on Reset()
        /// </summary>
        public bool disableWithParent = true;

        /// <summary>
        /// Disables the CastingCircle when its cast time ends
        /// </summary>
        public bool useCastTime = false;

        /// <summary>
        /// Used internally for timing castTime
        /// </summary>
        private int castStopwatchID = -1;

        /// <summary>
        /// CastingCircle gameObject will follow the Parent object each frame
        /// </summary>
        public bool trackParent = false;

        /// <summary>
        /// The CastingCircle object will disable once the current animation ends
        /// </summary>
        private bool disableOnNextFrame;

        /// <summary>
        /// Inspector value which plays a spinning circle on Start
        /// </summary>
        public bool autoSpin;

        /// <summary>
        /// Inspector value which allows the user to adjust the color of the auto-spinning circle
        /// </summary>
        public Color autoSpinColor = Color.white;

        /// <summary>
        /// Inspector value which allows the user to adjust the speed of the auto-spinning circle
        /// </summary>
        public float autoSpinSpeed = 1f;

        /// <summary>
        /// Inspector value which allows the user to adjust how long a draw animation should take
        /// </summary>
        public float drawTime = 1f;

        private void Awake()
        {
            anim = GetComponent<Animator>();
            castingCircleImages = transform.Find("CastingCircleCanvas").GetComponentsInChildren<Image>();

            // Auto-spin circles skip Reset here so Start can activate them instead of hiding them.
            if (!autoSpin)
                Reset(false);
        }

        public void Reset(bool disableImmediately = false)
        {
            parentObject = null;
            parentTransform = null;
            disableWithParent = true;
            useCastTime = false;
            ChaosStopwatch.Stop(castStopwatchID);
            trackParent = false;
            drawTime = 1f;

            anim.speed = 1f;
            anim.Play("Idle");

            // A soft reset keeps the object active until the Idle animation has played, then
            // Update disables it; a hard reset disables at once.
            disableOnNextFrame = !disableImmediately;

            if (disableImmediately)
            {
                // Colour is restored before deactivation so the next user of this pooled circle
                // starts from the default.
                SetColor(defaultColor);
                gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            if (autoSpin)
            {
                // Auto-spin runs with no parent and disableWithParent false, otherwise Update
                // would reset it on the first frame.
                Activate("Spin", transform.position, false, null, true, false, 0f, 0f, 0f, autoSpinColor, 0f);
                anim.speed = autoSpinSpeed;
            }
        }

        /// <summary>
        /// Null means keep the current colour; each image keeps its own alpha, so only RGB is
        /// applied.
        /// </summary>
        public void SetColor(Color? newColor = null)
        {
            if (newColor == null) return;
            var color = newColor.Value;

            for (int i = 0; i < castingCircleImages.Length; i++)
            {
                color.a = castingCircleImages[i].color.a;
                castingCircleImages[i].color = color;
            }
        }

        public void Activate(string animName, Vector3 spawnPos, bool disableWithParentVal = true, GameObject parentObj = null, bool trackParentVal = true, bool useCastTimeVal = false, float castTimeVal = 0f, float unitSizeX = 0f, float unitSizeY = 0f, Color? color = null, float drawTimeVal = 0f)
        {
            disableOnNextFrame = false;
            disableWithParent = disableWithParentVal;
            trackParent = trackParentVal;
            SetParent(parentObj);

            useCastTime = useCastTimeVal;
            // Any previous stopwatch is not stopped here; -1 marks that no cast timer is running.
            castStopwatchID = useCastTime ? ChaosStopwatch.Begin(castTimeVal) : -1;
            drawTime = drawTimeVal;

            // Zero or negative sizes leave the current scale untouched; a single positive axis is
            // used for both axes.
            if (unitSizeX > 0 && unitSizeY > 0)
                SetUnitSize(unitSizeX, unitSizeY);
            else if (unitSizeX > 0)
                SetUnitSize(unitSizeX);
            else if (unitSizeY > 0)
                SetUnitSize(unitSizeY);

            SetColor(color);
            ActivateWithoutParams(animName, spawnPos);
        }

        public void ActivateWithoutParams(string animName, Vector3 spawnPos)
        {
            transform.position = spawnPos;
            // A random spin around Z keeps repeated circles from looking identical.
            transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
            gameObject.SetActive(true);

            anim.Play(animName, -1, 0f);

            // Draw animations are stretched to drawTime, for example drawTime 2 gives speed 0.5;
            // zero keeps the current speed.
            if (animName.Contains("Draw") && drawTime > 0f)
                anim.speed = 1f / drawTime;
        }

        public void ResetAnimSpeed()
        {
            anim.speed = 1f;
        }

        private void Update()
        {
            // Auto-spin circles ignore parent, timer and disable rules and stay active.
            if (autoSpin)
                return;

            // Set by a soft Reset; the circle hides only after the current animation finishes.
            if (disableOnNextFrame && anim.AnimPlayed())
            {
                disableOnNextFrame = false;
                gameObject.SetActive(false);
                SetColor(defaultColor);
                return;
            }

            // A destroyed parent compares equal to null through Unity's object equality, so this
            // also catches destroyed parents.
            if (disableWithParent && (parentObject == null || !parentObject.activeSelf))
            {
                Reset(false);
            }

            if (useCastTime && ChaosStopwatch.Check(castStopwatchID))
            {
                // Soft reset, so the circle hides on a later frame after the animation has played.
                Reset();
            }

            // Still runs in the frame a reset happened; Reset clears trackParent, so it only
            // applies while tracking is set.
            if (trackParent && parentTransform != null)
                transform.position = parentTransform.position;
        }

        public void SetParent(GameObject newParentObject)
        {
            parentObject = newParentObject;
            parentTransform = parentObject == null ? null : parentObject.transform;
        }

        public void SetUnitSize(float x, float y)
        {
            transform.localScale = new Vector3(x / defaultUnitScale.x, y / defaultUnitScale.y, 1f);
        }

        public void SetUnitSize(float x)
        {
            SetUnitSize(x, x);
        }

        public void SetScale(float x, float y)
        {
            transform.localScale = new Vector3(x, y, 1f);
        }

        public void SetScale(float x)
        {
            SetScale(x, x);
        }
    }
