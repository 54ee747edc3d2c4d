/*
 * Draws a headgear sprite on an entity's head and keeps a static per-entity list of equipped
 * pieces, where the last entry is the one shown. Initialize binds the parent and sprites, then
 * calls Equip, which moves this piece to the end of the list and hides the previous last one.
 * After that, LateUpdate tracks the parent's sprite. It hides the headgear while that sprite is
 * off or the parent is dead, and shows it again when the sprite returns. It then picks a
 * directional sprite and copies the flash, outline and sorting settings. Hide with destroyOnHide
 * takes the piece off the list and re-equips the new last entry before destroying itself.
 */
using System.Collections.Generic;
using UnityEngine;

using Chaos;
using Chaos.AnimatorExtensions;

public class Headgear : MonoBehaviour
{
    /// <summary>
    /// Both start true, so LateUpdate does nothing until Equip clears disabled and Show clears
    /// hidden. When disabled is true, LateUpdate stops entirely. When only hidden is true,
    /// LateUpdate can still call Show.
    /// </summary>
    [HideInInspector]
    public bool disabled = true, hidden = true;

    /// <summary>
    /// Slots used by the direction code: 0 up, 1 side (right and left), 2 down, 3 diagonal up, 4
    /// diagonal down. Slot 2 must exist because it is the starting sprite.
    /// </summary>
    public Sprite[] spriteVariations;

    /// <summary>
    /// For each entity, the last element is the visible headgear. Earlier elements are hidden and
    /// disabled.
    /// </summary>
    private static Dictionary<Entity, List<Headgear>> _equippedHeadgearList;
    /// <summary>
    /// Mirrors the sprite horizontally when it is assigned as the child sprite's localScale.
    /// </summary>
    private static Vector3 leftScale = new Vector3(-1, 1, 1);

    private string ID = "UndefinedHeadgear";
    private Animator anim;
    private bool initialized = false, destroyOnHide = false;

    private Entity parentEntity;
    /// <summary>
    /// Lets SetFacingDirection swap sprites only when the facing changes. The starting value Down
    /// matches the slot 2 sprite set at init.
    /// </summary>
    private FacingDirection lastFacingDir = FacingDirection.Down;
    private SpriteRenderer parentSprite;

    /// <summary>
    /// Marks which variation slots are non-null. Only the override path checks it.
    /// </summary>
    private bool[] spriteVarAvailable;
    private SpriteRenderer spriteRenderer;
    private SortSpriteLayer spriteSorter;
    private string initialSpriteSortingLayer;
    private float initialYOffset;

    private HeadPosition parentHeadPos;
    private ThrownItem parentThrownItem;

    private float hideFlashTime = 0.0333f;
    private float hideFadeOutTime = 0.5f;
    private float equipFlashTime = 0.0333f;
    private float equipTime = 0.15f;

    private ChaosQuickStopwatch hideTimer, equipTimer, enableTimer;

    /// <summary>
    /// Creates the shared dictionary lazily on first access, so callers never see null.
    /// </summary>
    public static Dictionary<Entity, List<Headgear>> EquippedHeadgearList
    {
        get
        {
            if (_equippedHeadgearList == null)
            {
                _equippedHeadgearList = new Dictionary<Entity, List<Headgear>>();
            }
            return _equippedHeadgearList;
        }
    }

    void Awake()
    {
        anim = GetComponent<Animator>();
        // Requires a child object named "Sprite" with a SpriteRenderer. InitHeadGearSprites and
        // all later sprite work use this renderer.
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();    // get sprite renderer
    }

    /// <summary>
    /// Must run after Awake. localPosition is zeroed so the headgear sits exactly on the new
    /// parent, or on its existing parent if none is given.
    /// </summary>
    public void Initialize(Entity parentEntity, string ID, Transform newParent = null)
    {
        this.ID = ID;
        this.parentEntity = parentEntity;
        if (newParent != null)
        {
            transform.SetParent(newParent);
        }
        transform.localPosition = Vector3.zero;

        InitHeadGearSprites();
        
        parentSprite = parentEntity.spriteRenderer;

        parentHeadPos = parentEntity.GetComponentInChildren<HeadPosition>();

        parentThrownItem = parentEntity.transform.GetComponent<ThrownItem>();
        
        // Set before Equip so LateUpdate starts tracking as soon as this method returns.
        initialized = true;
        Equip(false);
    }

    private void InitHeadGearSprites()
    {
        // Begins on the down sprite to match lastFacingDir's default of Down. This needs at least
        // three variations.
        spriteRenderer.sprite = spriteVariations[2];
        spriteSorter = spriteRenderer.transform.GetComponent<SortSpriteLayer>();
        spriteVarAvailable = new bool[spriteVariations.Length];
        for (int i = 0; i < spriteVarAvailable.Length; ++i)
        {
            spriteVarAvailable[i] = (spriteVariations[i] != null);
        }
    }

    /// <summary>
    /// Example: the list is [A,B] and C is equipped. B gets Hide(false,true), and the list becomes
    /// [A,B,C]. Removing C then leaves [A,B] and re-shows B. Removing A from [A,B,C] changes
    /// nothing visible. Re-equipping A moves it to the end.
    /// </summary>
    public static void UpdateEquippedHeadgearList(Entity parentEntity, Headgear curHeadgear, bool remove = false)
    {
        if (!EquippedHeadgearList.ContainsKey(parentEntity))
        {
            EquippedHeadgearList[parentEntity] = new List<Headgear>();
        }

        List<Headgear> headgearList = EquippedHeadgearList[parentEntity];

        // trim dead references
        headgearList.RemoveAll(delegate (Headgear h)
        {
            // Headgear objects that Unity has destroyed compare equal to null, so stale entries
            // are dropped here before any index is used.
            return h == null;
        });

        // remove if requested
        if (remove)
        {
            // player has single headgear
            if (headgearList.Count == 1)
            {
                headgearList.Remove(curHeadgear);
            }
            // currently equipped headgear is last and more than 1
            else if (headgearList.IndexOf(curHeadgear) == headgearList.Count - 1 && headgearList.Count > 1)
            {
                headgearList.Remove(curHeadgear);
                // Equip(true) skips the registration step, so the list is not reordered while the
                // new last piece is shown again.
                headgearList[headgearList.Count - 1].Equip(true);
            }
            // currently equipped headgear is not last
            else
            {
                headgearList.Remove(curHeadgear);
            }

            return;
        }

        if (headgearList.Contains(curHeadgear))
        {
            headgearList.Remove(curHeadgear);
        }

        // hide previously equipped headgear
        if (headgearList.Count > 0)
        {
            // Passing disable=true also stops the previous piece's LateUpdate, so it cannot
            // re-show itself when the parent sprite is visible.
            headgearList[headgearList.Count - 1].Hide(false, true);
        }

        // add equipped headgear to list
        headgearList.Add(curHeadgear);
    }

    private void Show(bool equip = false)
    {
        hidden = false;
        
        if (equip)
        {
            anim.Play("Equip", -1, 0f);
        }
        else
        {
            anim.Play("Idle", -1, 0f);
        }
    }

    /// <summary>
    /// Hides without destroying, so the piece keeps its place in the equipped list.
    /// </summary>
    private void OnDisable()
    {
        Hide(false);
    }

    public void Equip(bool skipUpdate = false)
    {
        disabled = false;

        if (!skipUpdate)
        {
            UpdateEquippedHeadgearList(parentEntity, this, false);
        }

        Show(true);
    }

    /// <summary>
    /// The parameter shadows the field of the same name and is copied into it below. The registry
    /// is updated before Destroy, so the next piece is already re-equipped when this one goes away.
    /// </summary>
    public void Hide(bool destroyOnHide = false, bool disable = false)
    {
        if (gameObject == null)
        {
            return;
        }

        disabled = disable;
        hidden = true;

        if (destroyOnHide)
        {
            UpdateEquippedHeadgearList(parentEntity, this, true);
        }
        
        this.destroyOnHide = destroyOnHide;
        anim.Play("Hidden", -1, 0f);

        if (destroyOnHide)
        { 
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Maps HeadPosition.dirOverride to a variation slot: diagonals to 3 or 4, down to 2, right to
    /// 1, up to 0. Any other vector, including Vector2.left, gives -1 and returns false. It also
    /// returns false when the slot's sprite is null, which leaves the caller to use the normal
    /// facing.
    /// </summary>
    public bool SetOverrideDirection()
    {
        if (parentHeadPos == null || parentHeadPos.dirOverride == Vector2.zero)
        {
            return false;
        }

        int spriteVariationIndex = -1;
        if (parentHeadPos.dirOverride == Globals.Vector2UpRight || parentHeadPos.dirOverride == Globals.Vector2UpLeft)
        {
            spriteVariationIndex = 3;
        }
        else if (parentHeadPos.dirOverride == Globals.Vector2DownRight || parentHeadPos.dirOverride == Globals.Vector2DownLeft)
        {
            spriteVariationIndex = 4;
        }
        else if (parentHeadPos.dirOverride == Vector2.down)
        {
            spriteVariationIndex = 2;
        }
        else if (parentHeadPos.dirOverride == Vector2.right)
        {
            spriteVariationIndex = 1;
        }
        else if (parentHeadPos.dirOverride == Vector2.up)
        {
            spriteVariationIndex = 0;
        }

        if (spriteVariationIndex >= 0 && spriteVarAvailable[spriteVariationIndex])
        {
            spriteRenderer.sprite = spriteVariations[spriteVariationIndex];

            // A negative override x mirrors the sprite, replacing the flip SetFacingDirection
            // applied just before this call.
            if (parentHeadPos.useOverrideX)
            {
                if (parentHeadPos.dirOverride.x >= 0)
                {
                    spriteRenderer.transform.localScale = Vector3.one;
                }
                else
                {
                    spriteRenderer.transform.localScale = leftScale;
                }
            }

            // Neutral is stored so that the next non-neutral facing after an override re-applies
            // its sprite.
            lastFacingDir = FacingDirection.Neutral;

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The flip is applied first, then any override, then the cached facing switch. The override's
    /// own flip therefore wins when one is active.
    /// </summary>
    public void SetFacingDirection()
    {
        if (disabled || hidden)
        {
            return;
        }

        if (parentEntity != null)
        {
            // if parentHeadPos flips for left-facing direction
            if (parentHeadPos != null && parentHeadPos.flipX)
            {
                // With flipX, facing Left gives an unmirrored sprite and every other facing is
                // mirrored.
                if (parentEntity.facingDirection == FacingDirection.Left)
                {
                    spriteRenderer.transform.localScale = Vector3.one;
                }
                else
                {
                    spriteRenderer.transform.localScale = leftScale;
                }
            }
            // never flip x (override_direction can change actual flipping for headpos if the override x value is negative)
            else
            {
                spriteRenderer.transform.localScale = Vector3.one;
            }

            // if override direction was set for the sprite, skip
            if (SetOverrideDirection())
            {
                return;
            }

            if (parentEntity.facingDirection == lastFacingDir)
            {
                return;
            }

            switch (parentEntity.facingDirection)
            {
                case FacingDirection.Up:
                    // up
                    spriteRenderer.sprite = spriteVariations[0];
                    break;
                case FacingDirection.Right:
                    // right / default side
                    spriteRenderer.sprite = spriteVariations[1];
                    break;
                case FacingDirection.Down:
                    // down
                    spriteRenderer.sprite = spriteVariations[2];
                    break;
                // Left reuses the side sprite. Any mirroring comes from the scale set above.
                case FacingDirection.Left:
                    // right / default side
                    spriteRenderer.sprite = spriteVariations[1];
                    break;
                case FacingDirection.Neutral:
                    // down
                    spriteRenderer.sprite = spriteVariations[2];
                    break;
            }

            lastFacingDir = parentEntity.facingDirection;
        }
    }

    /// <summary>
    /// Runs every frame so hit flashes and outline colors on the parent also appear on the
    /// headgear. Example: a head position at local y 0.8 gives a sorter offset of -0.8.
    /// </summary>
    public void MirrorParentSprite()
    {
        if (disabled || hidden)
        {
            return;
        }

        // color flash
        spriteRenderer.material.SetVector("_FlashColor", parentSprite.material.GetVector("_FlashColor"));
        spriteRenderer.material.SetFloat("_FlashAmount", parentSprite.material.GetFloat("_FlashAmount"));

        // outline
        spriteRenderer.material.SetColor("_OutlineColor", parentSprite.material.GetColor("_OutlineColor"));

        // priority
        spriteRenderer.sortingLayerName = parentSprite.sortingLayerName;
        if (parentHeadPos != null)
        {
            spriteSorter.yValueOffset = -(parentHeadPos.transform.localPosition.y);
        }
    }

    /// <summary>
    /// Checks run in order: not initialized or disabled stops everything. Death or an invisible
    /// parent sprite then hides the piece, a visible parent sprite re-shows it, and finally the
    /// sprite and material are synced.
    /// </summary>
    public void LateUpdate()
    {
        if (!initialized)
        {
            return;
        }

        if (disabled)
        {
            return;
        }

        // death during hide animation
        if (hidden && parentEntity.currentStateName.Contains("Dead"))
        {
            // Already hidden while the parent is dead, so it stays hidden and skips the re-show
            // check below.
            return;
        }
        // death fix
        else if (!hidden && parentEntity.currentStateName.Contains("Dead") && parentEntity.anim.AnimPlayed(0.1f))
        {
            // Hides without disabling, so tracking continues.
            Hide(false, false);
            return;
        }
        // disabled
        else if (!hidden && (!parentSprite.enabled || !parentSprite.gameObject.activeSelf || parentSprite.sprite == null))
        {
            // The parent sprite is off, inactive or empty. Hiding without disabling lets the block
            // below re-show the headgear when the sprite returns.
            Hide(false, false);
            return;
        }

        // reenabled
        if (hidden && parentSprite.enabled && parentSprite.gameObject.activeSelf && parentSprite.sprite != null)
        {
            // Re-shows with the Idle animation rather than the Equip animation.
            Show(false);
        }

        SetFacingDirection();
        MirrorParentSprite();
    }
}
