/*
 * Shows a price label over a marker sprite whose image switches between a regular and a platinum
 * variant. The renderers are enabled on the first Update, while sort offsets and the label text
 * are set from outside.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceMarker : MonoBehaviour
{

    public Sprite[] spriteVars;
    private SpriteRenderer spriteRenderer;
    private SpriteRenderer shadowSpriteRenderer;
    private Canvas canvas;
    private RectTransform canvasTrans;
    private Text text;
    private SortCanvasLayer canvasSorter;
    private SortSpriteLayer spriteSorter;
    private SortSpriteLayer shadowSorter;

    private bool visible = false;
    private bool _platinumMarker = false;
    /// <summary>
    /// The sprite is only refreshed when the value actually changes; index 1 of spriteVars is the
    /// platinum image and index 0 the regular one.
    /// </summary>
    public bool PlatinumMarker
    {
        get { return _platinumMarker; }

        set
        {
            if (_platinumMarker != value)
            {
                _platinumMarker = value;

                SetSprite();
            }
        }
    }

    void Awake()
    {
        Transform markerSprite = transform.Find("PriceMarkerSprite");
        Transform shadowSprite = transform.Find("PriceMarkerShadow");

        canvas = transform.Find("Canvas").GetComponent<Canvas>();
        canvasTrans = canvas.GetComponent<RectTransform>();
        text = canvasTrans.Find("Price").GetComponent<Text>();
        spriteRenderer = markerSprite.GetComponent<SpriteRenderer>();
        shadowSpriteRenderer = shadowSprite.GetComponent<SpriteRenderer>();

        canvasSorter = GetComponent<SortCanvasLayer>();
        spriteSorter = GetComponent<SortSpriteLayer>();
        shadowSorter = shadowSprite.GetComponent<SortSpriteLayer>();
    }

    void Update()
    {
        // Nothing here sets visible back to false, so after the first frame Update does no work.
        if (visible == false)
        {
            Show();
        }
    }

    void SetSprite()
    {
        if (_platinumMarker)
        {
            spriteRenderer.sprite = spriteVars[1];
        }
        else
        {
            spriteRenderer.sprite = spriteVars[0];
        }
    }

    void Show()
    {
        // Update sprite properties here.
        SetSprite();

        // SHow sprite renderer
        spriteRenderer.enabled = true;
        shadowSpriteRenderer.enabled = true;
        visible = true;
    }

    /// <summary>
    /// The same offset goes to the canvas and marker sorters on this object and to the sorter on
    /// the shadow child; any missing sorter is skipped. Called with no argument it sets them to 0.
    /// </summary>
    public void OffsetSortValue(float givenValue = 0)
    {
        if (canvasSorter != null)
        {
            canvasSorter.yValueOffset = givenValue;
        }

        if (spriteSorter != null)
        {
            spriteSorter.yValueOffset = givenValue;
        }

        if (shadowSorter != null)
        {
            shadowSorter.yValueOffset = givenValue;
        }
    }

    public string GetText()
    {
        return text.text;
    }
    
    public void SetText(string givenString)
    {
        text.text = givenString;
    }
}
