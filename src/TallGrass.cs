/*
 * Turns a grass tuft into a cut floor decoration when it takes damage. Awake subscribes CutGrass
 * to the Health component and picks a random variant. CutGrass plays the sound and particles,
 * swaps in the matching cut sprite, detaches the sprite from the grass object and then destroys
 * that object.
 */
using UnityEngine;

public class TallGrass : MonoBehaviour {
    public Sprite[] spriteVars, cutSprites;
    private const string cutAudioID = "GrassCut", cutEmitterID = "TallGrassEmitter";
    private static Vector3 cutOffset = new Vector3(0, 0.5f, 0);
    private SpriteRenderer spriteRenderer;
    private Vector3 cutPosition;
    private int spriteIndex;

    public void Awake()
    {
        GetComponent<Health>().takeDamageEnterHandlers += CutGrass;
        spriteRenderer = transform.Find("GrassSprite").GetComponent<SpriteRenderer>();
        // cutSprites needs an entry for every index of spriteVars, because CutGrass reuses this
        // index.
        spriteIndex = Random.Range(0, spriteVars.Length);
        spriteRenderer.sprite = spriteVars[spriteIndex];
    }

    public void CutGrass(AttackInfo givenInfo, Entity givenEnt = null)
    {
        cutPosition = transform.position + cutOffset;
        SoundManager.PlayAudioWithDistance(cutAudioID, cutPosition, null, 24);
        PoolManager.GetPoolItem<ParticleEffect>(cutEmitterID).Emit(5, cutPosition);
        spriteRenderer.sprite = cutSprites[spriteIndex];
        spriteRenderer.sortingLayerName = "FloorDoodad";
        spriteRenderer.transform.SetParent(transform.parent);
        Destroy(gameObject);
    }
}
