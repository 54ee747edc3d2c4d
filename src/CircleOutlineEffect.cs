/*
 * Plays a circle outline effect. Play positions it, starts the Grow animation and arms Update.
 * Update reads the animation time each frame, drives the sprite material's dissolve value over the
 * last part of the animation, and calls Reset once the end time is reached, which returns the
 * animator to Idle.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class CircleOutlineEffect : MonoBehaviour
{
    private Animator anim;
    private bool playing;
    private float animStartTime;
    private bool firstFrameSkipped;
    private Material spriteMaterial;

    private float dissolveTime;

    private float animEndTime = 1f, dissolveThreshold = 0.6f;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        spriteMaterial = GetComponentInChildren<SpriteRenderer>().material;
    }

    public void Update()
    {
        if (!playing) return;

        // Update does nothing on the frame Play was called. LateUpdate sets this flag at the end
        // of that frame, so the time checks start on the next one.
        if (firstFrameSkipped)
        {
            var currTime = anim.GetAnimTime();
            
            if (currTime >= animEndTime)
            {
                Reset();
            }
            else if (currTime >= dissolveTime)
            {
                spriteMaterial.SetFloat("_DissolveAmount", Globals.LerpWithRange(dissolveTime, animEndTime, currTime, 0, 1));
            }
        }
    }

    public void LateUpdate()
    {
        if (playing && !firstFrameSkipped) firstFrameSkipped = true;
    }

    public void Play(Vector3 position, float animSpeed = 1f, float animStartTime = 0f, float animEndTime = 1f)
    {
        transform.position = position;
        this.animEndTime = animEndTime;
        this.animStartTime = animStartTime;
        anim.speed = animSpeed;
        // The dissolve starts at 60% of the end time, e.g. an end time of 1 gives 0.6 and an end
        // time of 0.5 gives 0.3.
        dissolveTime = animEndTime * dissolveThreshold;

        anim.Play("Grow", -1, animStartTime);
        playing = true;
        firstFrameSkipped = false;
        spriteMaterial.SetFloat("_DissolveAmount", 0);

        // Random.Range with int arguments excludes the upper bound of 3, so this adds 0, 90 or 180
        // degrees on top of the current rotation.
        transform.Rotate(Vector3.forward, 90 * Random.Range(0, 3));
    }

    public void Reset()
    {
        playing = false;
        firstFrameSkipped = false;
        anim.speed = 1f;
        animEndTime = 1f;
        animStartTime = 1f;
        dissolveTime = dissolveThreshold;
        anim.Play("Idle", -1, 0f);
        spriteMaterial.SetFloat("_DissolveAmount", 0f);
    }
}
