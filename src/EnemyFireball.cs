/*
 * A fireball projectile whose light takes its color from the sprite's palette texture, doubled in
 * strength. When it resets, it bursts into an elemental explosion once per activation.
 */
using UnityEngine;

public class EnemyFireball : Projectile
{
    static GameObject prefab;
    public static GameObject Prefab
    { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EnemyFireball.prefab")); } }

    Color fireColor;
    new Light light;
    bool exploded;
    Material spriteMaterial;

    public override void Awake()
    {
        base.Awake();

        light = transform.Find("FireballLight").GetComponent<Light>();
    }

    public override void Start()
    {
        base.Start();
        SpriteRenderer sprite = transform.Find("ProjectileSprite").GetComponent<SpriteRenderer>();
        spriteMaterial = sprite.material;
        InitColor();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Clears the flag on each enable, so a reused pooled fireball can explode again.
        exploded = false;
    }

    public override void ResetProjectile()
    {
        // Guards against a second explosion if reset runs more than once before the next enable.
        if (!exploded)
        {
            exploded = true;
            SpawnExplosion(transform);
        }

        base.ResetProjectile();
    }

    public void InitColor()
    {
        // Picks the palette row from the index ratio. For example, height 8, index 3 and count 4
        // give CeilToInt(6), which is row 6, sampled at column 0.
        fireColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(0, Mathf.CeilToInt(
            spriteMaterial.GetTexture("_Palette").height * spriteMaterial.GetFloat("_PaletteIndex") / spriteMaterial.GetFloat("_PaletteCount")));
        light.color = fireColor * 2;

    }

    public void SpawnExplosion(Transform parentTrans)
    {
        // Without stat data there is no element to read, so neither the explosion nor the sound is
        // produced.
        if (parentTrans == null || projectileStatData == null)
            return;

        // Create the explosion object
        SmallFireballExplosion explosion = PoolManager.GetPoolItem<SmallFireballExplosion>();

        //Initialize the explosion's variables
        explosion.EmitSingle(particleCount: 20, position: parentTrans.position, element: Globals.StrToElement(projectileStatData.GetValue<string>("elementType")));

        SoundManager.PlayAudioWithDistance(impactAudioID, transform.position, overridePitch: SoundManager.StandardPitchRange);
    }

    public void SetColor(int colorIndex)
    {
        // Only the material value changes here; fireColor and the light are set by InitColor.
        projectileSpriteRenderer.material.SetFloat("_PaletteIndex", colorIndex);
    }

}
