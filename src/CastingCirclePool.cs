/*
 * Keeps one pool of twenty CastingCircle instances that survives scene loads and hands them out in
 * round-robin order. Awake allows only one pool object and builds the instances once. Spawn and
 * SpawnWithoutParams each take the next circle from GetCastingCircle and configure it through
 * CastingCircle.Activate. Nothing tracks whether a circle is still in use, so after twenty spawns
 * the ring wraps and the oldest circle is reactivated with the new settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class CastingCirclePool : MonoBehaviour
{
    public static int castingCircleIndex = 0;

    private static List<CastingCircle> castingCircles;

    public static int castingCircleCount = 0;

    private static GameObject castingCirclePrefab;

    private static CastingCirclePool instance;

    public static CastingCirclePool Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // A second pool object destroys itself, so the static list is built by the first pool
        // only.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        Initialize();

        DontDestroyOnLoad(gameObject);
    }

    public static CastingCircle Spawn(string animName, Vector3 spawnPos, bool disableWithParentVal = true, GameObject parentObj = null, bool trackParentVal = true, bool useCastTimeVal = false, float castTimeVal = 0f, float unitSizeX = 0f, float unitSizeY = 0f, Color? color = null, float drawTime = 0f)
    {
        var toReturn = GetCastingCircle();

        // Fills in missing sizes. If both are zero, the size becomes 4 by 4, which CastingCircle
        // divides by its default unit scale of 4 to get a local scale of 1. If only one size is
        // given, it is copied to the other axis.
        if (unitSizeX == 0 && unitSizeY == 0)
        {
            unitSizeX = 4f;
            unitSizeY = 4f;
        }
        else if (unitSizeX != 0 && unitSizeY == 0)
        {
            unitSizeY = unitSizeX;
        }
        else if (unitSizeY != 0 && unitSizeX == 0)
        {
            unitSizeX = unitSizeY;
        }

        toReturn.Activate(animName, spawnPos, disableWithParentVal, parentObj, trackParentVal, useCastTimeVal, castTimeVal, unitSizeX, unitSizeY, color, drawTime);

        return toReturn;
    }

    public static CastingCircle SpawnWithoutParams(string animName, Vector3 spawnPos)
    {
        var toReturn = GetCastingCircle();

        toReturn.Activate(animName, spawnPos);

        return toReturn;
    }

    public static CastingCircle GetCastingCircle()
    {
        // The index is incremented before it is read, so the first call after Initialize returns
        // index 1, and index 0 comes back on the twentieth call.
        castingCircleIndex += 1;

        if (castingCircleIndex == castingCircleCount)
            castingCircleIndex = 0;

        return castingCircles[castingCircleIndex];
    }

    private void Initialize()
    {
        castingCirclePrefab = ChaosBundle.Get("Assets/Prefabs/Effects/CastingCircle.prefab");
        castingCircles = new List<CastingCircle>();
        castingCircleIndex = 0;
        castingCircleCount = 20;

        GameObject castingCircle;

        for (int i = 0; i < castingCircleCount; i++)
        {
            castingCircle = Instantiate(castingCirclePrefab);
            castingCircle.transform.SetParent(this.transform);
            castingCircles.Add(castingCircle.GetComponent<CastingCircle>());
        }
    }
}
