/*
 * Controls a stone that rises out of the ground and either breaks on its own or shatters into
 * pellets. Start records the origin and starts a 3-second life timer; FixedUpdate lerps the stone
 * up one unit using riseStopwatch, and its attack child is active only during that rise. Update
 * breaks the stone once the life timer stops. Shatter raises the attack level and fires a ring of
 * EarthPellets that copy this stone's attack info and owners, then breaks the stone.
 */
using System;
using UnityEngine;
using Chaos.ArrayExtensions;

public class ShatterStone : MonoBehaviour
{
    private static GameObject prefab;
    public Entity parentEntity;
    [HideInInspector]
    public Rigidbody2D rigidbody2D;
    public Attack attack;
    private bool isShattered;
    public GameObject parentObject;
    private Vector2 originPosition;
    private EarthPellet pellet;
    private Vector2 shatterPosition;
    private Vector2 shatterVector;
    private Vector2 spawnOffset;
    public int pelletCount = 12;
    public float pelletMoveSpeed = 30f;
    public float pelletFlyTime = 0.1f;
    public int pelletAttackLevel = 2;
    private float pelletSpawnRange = 0.5f;
    private ChaosQuickStopwatch lifeStopwatch = new ChaosQuickStopwatch(3f);
    /// <summary>
    /// Zero duration with a delay set in Start, so riseDelay decides when the rise finishes.
    /// </summary>
    private ChaosQuickStopwatch riseStopwatch = new ChaosQuickStopwatch(0f);
    private bool riseComplete;
    private Vector2 risePosition;
    [HideInInspector]
    public float riseDelay = 0.125f;

    public static GameObject Prefab
    {
        get
        {
            if(null == prefab)
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ShatterStone.prefab");
            return prefab;
        }
    }

    public void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        attack = transform.Find("Attack").GetComponent<Attack>();

    }

    public void Start()
    {
        lifeStopwatch.IsRunning = true;
        originPosition = transform.position;
        risePosition = originPosition + Vector2.up;

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.5f, 5f, -1, originPosition);

        riseStopwatch.SetDelay(riseDelay);
    }

    public void Update ()
    {
        if(!lifeStopwatch.IsRunning)
            BreakStone();
    }

    public void FixedUpdate()
    {
        if(!riseComplete)
        {
            rigidbody2D.MovePosition(Vector2.Lerp(originPosition,risePosition,riseStopwatch.TimePercentage));
            // The rise counts as complete once the stopwatch stops, and the attack child is
            // switched off at that point.
            riseComplete = !riseStopwatch.IsRunning;
            if(riseComplete)
                attack.gameObject.SetActive(false);
        }
    }

    public void Shatter()
    {
        isShattered = true;
        shatterPosition = transform.position;

        // Applied before pellets are created, so each pellet copies the attack info at
        // pelletAttackLevel.
        attack.ChangeAttackInfoLevel(pelletAttackLevel);

        // Create pellets
        var pointsOnCircle = pelletCount * 3;
        // With 36 slots and a step of 3, each of the random starts 0, 1 or 2 gives exactly 12
        // pellets, and the random start rotates the ring from one shatter to the next.
        for(var i = UnityEngine.Random.Range(0, 3); i < pointsOnCircle; i+=3)
        {
            shatterVector = Globals.GetCirclePositionVector(pointsOnCircle, i);
            // Pellets spawn 0.5 units out from the stone along their flight direction.
            spawnOffset =  shatterVector * pelletSpawnRange;
            CreateEarthPellet(shatterPosition + spawnOffset, shatterVector);
        }

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 1, -1, -1, originPosition);
        CameraController.ShakeCamera(1);
        SoundManager.PlayAudioWithDistance("ShatterStone", transform.position, null, 24, -1, SoundManager.StandardPitchRange);
        BreakStone();
    }

    public void BreakStone()
    {
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(3, transform.position,RockDebrisEmitter.SmallCircleExplosionOverride);
        Destroy(gameObject);
    }

    private void CreateEarthPellet(Vector2 givenSpawnLoc, Vector2 givenMoveVec)
    {
        // Create pellets at impact
        pellet = Instantiate(EarthPellet.Prefab, givenSpawnLoc, Quaternion.identity).GetComponent<EarthPellet>();
        pellet.attackBox.SetAttackInfo(attack.atkInfo);
        // Knockback is forced outward along the pellet's direction instead of being derived from
        // the hit.
        pellet.attackBox.knockbackOverwriteVector = givenMoveVec;
        pellet.moveVector = givenMoveVec;
        pellet.moveSpeed = pelletMoveSpeed;
        pellet.flyTime = pelletFlyTime;
        pellet.parentEntity = parentEntity;
        pellet.parentObject = parentObject;
        // Dust bursts toward the opposite of the pellet direction from the stone's position.
        PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(2, Globals.GetRotationVector(-givenMoveVec).z, -1f,-1f,-1f,transform.position);
    }
}
