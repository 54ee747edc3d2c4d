/*
 * Turns a thrown bait into a shark attack when it lands. OnLanding needs player to be set; it
 * spawns an allied IceDecoy configured from the player's facing and shadow, then a Shark at the
 * same spot linked to that decoy. Both receive the same skill attack info and namePostfix, and the
 * bait destroys itself. The linked pair then control each other: the shark's chomp destroys the
 * decoy, and a falling decoy destroys the shark.
 */
using System;
using UnityEngine;
using Chaos.ArrayExtensions;

public class SharkBait : ThrownItem
{
    private static GameObject _prefab;
    public String skillCategory;
    public String skillID;
    public Player player;
    public Sprite[] decoySprites;
    private IceDecoy currentID;
    private Shark currentShark;
    public bool isEmpowered;
    public String namePostfix = String.Empty;

    public static GameObject Prefab
    {
        get
        {
            if(null == _prefab)
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SharkBait.prefab");
            return _prefab;
        }
    }

    public override void Awake()
    {
        base.Awake();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    public override void OnLanding()
    {
        base.OnLanding();
        // Without a player, no decoy or shark is spawned and this code does not destroy the bait.
        if(null == player)
            return;

        SoundManager.PlayAudioWithDistance("SummonShark", transform.position);

        currentID = Instantiate(IceDecoy.Prefab, transform.position, Quaternion.identity).GetComponent<IceDecoy>();
        currentID.parentGroup = GameController.allies;
        currentID.attack.SetAttackInfo(skillCategory, skillID, 1);
        currentID.duration = 3f;
        currentID.facingDirection = player.facingDirection;
        currentID.isFacingRight = player.isFacingRight;

        currentID.spriteRenderer.sprite = decoySprites.GetRandomValue();
        // Gives the decoy its own material built from the bait's renderer material, so later edits
        // to one do not change the other.
        currentID.spriteRenderer.material = new Material(spriteRenderer.material);
        currentID.spriteRenderer.color = Color.white;

        currentID.shadowTrans.localPosition = player.shadowSprite.transform.localPosition;
        currentID.shadowTrans.localScale = player.shadowSprite.transform.localScale;

        // Renames the hurt box and floor contact and moves the floor contact onto the
        // AllyFloorContact layer.
        currentID.hurtBoxTransform.name = "AllyHurtBox";
        currentID.floorContact.name = "AllyFloorContact";
        currentID.floorContact.layer = LayerMask.NameToLayer("AllyFloorContact");
        currentID.hurtBoxTransform.gameObject.SetActive(true);
        // A very high base health keeps the decoy standing for its 3-second duration.
        currentID.health.healthStat.SetInitialBaseValue(9999f);
        currentID.gameObject.name += namePostfix;

        currentID.light.intensity = 1.5f;

        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(25,transform.position);
        WaterDropEmitter.EmitCircle(transform.position, 2);

        // Parented to the bait's parent, not to the bait, because the bait is destroyed right
        // after.
        currentShark = Instantiate(Shark.Prefab, transform.position, Quaternion.identity, transform.parent).GetComponent<Shark>();
        currentShark.attack.SetAttackInfo(skillCategory, skillID, 1);
        currentShark.iceDecoy = currentID;
        currentShark.gameObject.name += namePostfix;

        // The empowered state raises the bite level from 2 to 3 and makes the shark 1.5 times
        // larger.
        currentShark.biteAtkLevel = isEmpowered ? 3 : 2;
        if(isEmpowered)
            currentShark.transform.localScale *= 1.5f;

        CameraController.ShakeCamera(0.5f);
        Destroy(gameObject);
    }
}
