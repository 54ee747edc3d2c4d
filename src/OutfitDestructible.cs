/*
 * Shows a shop outfit on a breakable wooden stand. The inspector flag either swaps in the sold-out
 * sprite and hides the item icon, or gives the icon a random palette index from 0 to 20. The whole
 * object is destroyed once it breaks.
 */
using UnityEngine;
using Chaos;

public class OutfitDestructible : WoodDestructible
{
    public Sprite soldOutSprite;
    public Sprite mannequinSprite;
    public bool useSoldOutSprite;
    private SpriteRenderer outfitSprite;
    private SpriteRenderer outfitIcon;

    public override void Awake()
    {
        base.Awake();
        outfitIcon = transform.Find("ItemIcon").GetComponent<SpriteRenderer>();
        outfitSprite = transform.Find("ItemSprite").GetComponent<SpriteRenderer>();
        if (useSoldOutSprite)
        {
            outfitIcon.enabled = false;
            outfitSprite.sprite = soldOutSprite;
        }
        else
        {
            // Random.Range with int arguments excludes the upper bound, so the index is 0 through
            // 20.
            outfitIcon.material.SetFloat("_PaletteIndex", (float)UnityEngine.Random.Range(0, 21));
        }
    }

    public override void Break()
    {
        base.Break();
        // The object is destroyed right after base.Break, whatever base.Break left in place.
        if (gameObject != null)
            Destroy(gameObject);
    }
}
