/*
 * Runs a Wave that also negates or reflects projectiles. Start sizes the ReflectWall child's box
 * to the full wave length and gives its NegateProjectiles the owner, skill category and normal. It
 * then turns the box to face moveVector. A reflection, or a collision on any wave column's attack,
 * plays Reflect on every column. DestroyWave breaks all columns once and removes the object after
 * a second.
 */
using Chaos;
using UnityEngine;

public class WaterWall : Wave
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WaterWall.prefab"));
        }
    }

    /// <summary>
    /// Determines the projectiles being effected by this wall.
    /// </summary>
    public Vector2 givenNormalVector = new Vector2();

    private NegateProjectiles negateScript;

    public override void Start()
    {
        base.Start();

        this.stopLayerMask = ChaosCollisions.layerAllWall;

        Transform childTrans = transform.Find("ReflectWall");
        BoxCollider2D box = childTrans.GetComponent<BoxCollider2D>();

        // Example: 5 waves with spacing 0.5 give a box 2.5 long with offset 1.25, so the box
        // starts at the child's origin and runs along its local y.
        box.size = new Vector2(1f, maxWaveCount * spacing);
        box.offset = new Vector2(0f, maxWaveCount * spacing * 0.5f);

        negateScript = childTrans.GetComponent<NegateProjectiles>();
        negateScript.parentObject = parentObject;
        negateScript.skillCategory = waveSkillCategory;
        negateScript.givenNormal = givenNormalVector;

        // add reflect anim event handler
        negateScript.reflectEventHandlers += new NegateProjectiles.ReflectEventHandler(OnReflectAnim);

        // transform into desired direction
        childTrans.localPosition = -moveVector * spacing * 0.5f;
        // The wall is placed half a spacing behind the first column along moveVector and rotated
        // to match it.
        childTrans.localEulerAngles = Globals.GetRotationVector(moveVector);
        box.enabled = true;

        // add anim event handler on all waves
        for (int i = 0; i < wavePoolSize; i++)
            wavePoolAttacks[i].attackCollisionEventHandlers += new Attack.AttackCollisionEventHandler(OnSlowAnim);
    }

    public override void DestroyWave()
    {
        if (setToDestroy)
            return;

        negateScript.gameObject.SetActive(false);

        for (int i = 0; i < maxWaveCount; i++)
        {
            if (wavePoolAnims[i] != null)
                wavePoolAnims[i].Play("Break", -1, Random.Range(0f, 0.1f));

            if (wavePoolColDetectors[i] != null)
                wavePoolColDetectors[i].SetActive(false);

            if (wavePoolAttacks[i] != null)
                wavePoolAttacks[i].gameObject.SetActive(false);
        }

        Destroy(gameObject, 1f);
        // Set after scheduling destruction; the guard above makes later calls return at once.
        setToDestroy = true;
    }

    // anim event handler for self collider
    private void OnSlowAnim(Collider2D col)
    {
        PlayReflectAnim();
    }

    // anim event handler for reflect triggers
    private void OnReflectAnim(NegateProjectiles negate, Collider2D other)
    {
        PlayReflectAnim();
    }

    // plays reflect anim
    private void PlayReflectAnim()
    {
        for (int i = 0; i < maxWaveCount; i++)
        {
            if (wavePoolAnims[i] != null)
                wavePoolAnims[i].Play("Reflect", -1, Random.Range(0f, 0.25f));
        }
    }
}
