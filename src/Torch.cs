/*
 * Colored torch light built on Destructible. Start dims the light against the scene's stage light,
 * then SetColor takes palette colors for the sprite, light and dust, and Toggle plays the lit or
 * unlit animation. A destroyed torch cannot be relit.
 */
using UnityEngine;

public class Torch : Destructible
{
    public enum TorchColor
    {
        Orange,
        Green,
        Purple,
        Red,
        Blue
    }

    public bool lightOnStart = true, lit = true, autoAdjustBrightness = true, useTrigger;
    private Light stageLight, torchLight;
    private static int paletteCount = -1;
    public TorchColor torchColor;
    private Material spriteMaterial;
    private Color darkColor, lightColor;
    private ParticleSystem dustEmitter;
    private SpriteRenderer outterHalo, innerHalo;

    public override void Start()
    {
        base.Start();
        GameObject stageLightParent = GameObject.Find("StageLight");
        if (stageLightParent != null)
            stageLight = stageLightParent.GetComponentInChildren<Light>();

        torchLight = GetComponentInChildren<Light>();

        if (stageLight != null && autoAdjustBrightness)
        {
            // Mathf.Lerp clamps its input, so a stage intensity of 0 keeps full brightness, 0.35
            // gives a factor of 0.59, and 0.7 or more cuts it to 0.18.
            float adjustedFactor = Mathf.Lerp(1.0f, 0.18f, stageLight.intensity / 0.7f);
            torchLight.intensity *= adjustedFactor;
        }

        outterHalo = transform.Find("OutterHalo").GetComponent<SpriteRenderer>();
        innerHalo = outterHalo.transform.Find("InnerHalo").GetComponent<SpriteRenderer>();

        SetColor();
        Toggle(lightOnStart);
    }

    private void SetColor()
    {
        Transform spriteTrans = transform.Find("TorchSprite") ?? transform.Find("WallTorchSprite");  
        spriteMaterial = spriteTrans.GetComponentInChildren<SpriteRenderer>().material;
        // The palette row count is read from the first torch's material and cached statically for
        // all torches.
        if (paletteCount == -1)
        {
            paletteCount = (int)spriteMaterial.GetFloat("_PaletteCount");
        }

        spriteMaterial.SetFloat("_PaletteIndex", (int)torchColor);
        // The enum ordinal picks the palette row. With a palette 100 wide and 50 high, 5 rows and
        // Red (3), the dark color comes from pixel (33, 30) and the light color from (46, 30).
        darkColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").width * 0.326f), Mathf.CeilToInt((float)spriteMaterial.GetTexture("_Palette").height * (int)torchColor / paletteCount));
        lightColor = ((Texture2D)spriteMaterial.GetTexture("_Palette")).GetPixel(Mathf.CeilToInt(spriteMaterial.GetTexture("_Palette").width * 0.4565f), Mathf.CeilToInt((float)spriteMaterial.GetTexture("_Palette").height * (int)torchColor / paletteCount));

        torchLight.color = darkColor;
        dustEmitter = GetComponentInChildren<ParticleSystem>();
        dustEmitter.startColor = darkColor;

        // Only purple torches recolor their halos, using the palette colors at alpha 40 of 255.
        // Other colors keep the prefab's halo colors.
        if (torchColor == TorchColor.Purple)
        {
            outterHalo.color = new Color32((byte)(darkColor.r * 255), (byte)(darkColor.g * 255), (byte)(darkColor.b * 255), 40);
            innerHalo.color = new Color32((byte)(lightColor.r * 255), (byte)(lightColor.g * 255), (byte)(lightColor.b *255), 40);
        }
    }

    /// <summary>
    /// Plays the lit animation from a random point so torches do not flicker in step. A destroyed
    /// torch always ends up unlit.
    /// </summary>
    public void Toggle(bool light = true)
    {
        if (destroyed)
            light = false;
        if (light)
        {
            anim.Play("Lit", -1, Random.value); // Play "Lit" on any layer at a random normalized time
            lit = true;
        }
        else
        {
            anim.Play("Unlit");
            lit = false;
        }
    }

    public override void Break ()
    {
        base.Break();
        Toggle(false);
        if (!lit)
            return;
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(3, transform.position + Vector3.up * 2f);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(2, transform.position + Vector3.up * 2.5f);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(12, transform.position + Vector3.up * 1.75f);
    }
}
