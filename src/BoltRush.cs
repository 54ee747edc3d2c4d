/*
 * Marks targets struck by a lightning rush and detonates the marks when the rush ends. The attack
 * box's collision event calls AddMark, which attaches one mark per collider. Update keeps the rush
 * on parentTrans and destroys it after lifeTime. OnDestroy then turns each surviving mark into a
 * lightning burst that carries the rush's attack info.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoltRush : MonoBehaviour
{
    private static GameObject markPrefab;
    private static GameObject burstPrefab;

    public float lifeTime = 5f;
    private Dictionary<int, GameObject> markDict;
    private int currentInstID;
    private int burstSkillLevel = 2;

    private int lifeTimeStopwatchID;
    [HideInInspector] public Transform parentTrans;
    [HideInInspector] public Attack attackBox;

    private static GameObject MarkPrefab
    {
        get
        {
            if (markPrefab == null)
            {
                markPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/BoltRushMark.prefab");
            }
            return markPrefab;
        }
    }

    private static GameObject BurstPrefab
    {
        get
        {
            if (burstPrefab == null)
            {
                burstPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningBurst.prefab");
            }
            return burstPrefab;
        }
    }

    private void Awake()
    {
        markDict = new Dictionary<int, GameObject>();
        attackBox = transform.Find("AttackBox").GetComponent<Attack>();
        attackBox.attackCollisionEventHandlers += AddMark;
    }

    private void Start()
    {
        lifeTimeStopwatchID = ChaosStopwatch.Begin(lifeTime, false, 0f, 0, 0);
    }

    private void Update()
    {
        if (ChaosStopwatch.Check(lifeTimeStopwatchID))
        {
            if (gameObject != null)
            { Destroy(gameObject); }

            return;
        }

        if (parentTrans != null)
        {
            transform.position = parentTrans.position;
        }
    }

    private void AddMark(Collider2D col)
    {
        currentInstID = col.GetInstanceID();
        // Marks are keyed by collider instance ID, so a collider that is struck repeatedly still
        // gets only one mark.
        if (markDict.ContainsKey(currentInstID)) { return; }

        markDict[currentInstID] = Instantiate(MarkPrefab, col.transform.position, Quaternion.identity);
        // Parenting makes the mark follow its target; if the target is destroyed the mark goes
        // with it and is skipped below as null.
        markDict[currentInstID].transform.SetParent(col.transform);
    }

    private void OnDestroy()
    {
        // OnDestroy runs on any destruction of this object, including scene unload, so bursts are
        // created in those cases too.
        foreach (GameObject mark in markDict.Values)
        {
            if (mark != null)
            {
                CreateBurst(mark.transform.position);
                Destroy(mark);
            }
        }
    }

    private void CreateBurst(Vector3 position)
    {
        GameObject burst = Instantiate(BurstPrefab, position, Quaternion.identity);
        burst.transform.Find("Attack").GetComponent<Attack>().SetAttackInfo(attackBox.atkInfo, -1);
        // The burst first copies the rush's attack info and is then set to level 2 through
        // burstSkillLevel.
        burst.transform.Find("Attack").GetComponent<Attack>().ChangeAttackInfoLevel(burstSkillLevel);

        if (UnityEngine.Random.value > 0.5f)
        { burst.transform.localScale = new Vector3(-1f, 1f, 1f); }
        // The int overload of Random.Range excludes its maximum, so the angle is a whole number of
        // degrees from 0 to 359.
        burst.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0, 360));
    }
}
