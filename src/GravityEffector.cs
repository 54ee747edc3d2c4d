/*
 * Pulls or pushes rigidbodies that enter its trigger. Entities and projectiles are tracked unless
 * they are bosses, chests, ignored objects, or co-op players while pvp is off. Each FixedUpdate
 * changes tracked velocities along the line to this object, and LateUpdate drops destroyed bodies
 * and those farther than escapeRadius.
 */
using UnityEngine;
using System.Collections.Generic;

public class GravityEffector : MonoBehaviour {
    public Collider2D collider;

    /// <summary>
    /// Negative values pull inward: each fixed step adds -force units of velocity toward the
    /// center, e.g. -10 adds 10. A positive value pushes away instead.
    /// </summary>
    public float force = -10;
    public float escapeRadius = 5;

    public List<GameObject> ignoreList;

    List<Rigidbody2D> rigidbodies;

    void Awake()
    {
        rigidbodies = new List<Rigidbody2D>();
        // Looks for a collider on this object, then in its children, then in its parent, and keeps
        // any assigned collider only as a last resort.
        collider = GetComponent<Collider2D>() ??
            GetComponentInChildren<Collider2D>() ??
            GetComponentInParent<Collider2D>() ?? collider;
        ignoreList = new List<GameObject>();
    }

    void LateUpdate()
    {
        // Escaped bodies are collected first and removed afterwards, so the list being indexed is
        // not changed during the scan.
        List<Rigidbody2D> escapedList = new List<Rigidbody2D>();
        for (int i = 0; i < rigidbodies.Count; i++)
        {
            if (rigidbodies[i] == null || Vector2.Distance(rigidbodies[i].transform.position, transform.position) > escapeRadius)
            {
                escapedList.Add(rigidbodies[i]);
            }
        }

        for (int i = 0; i < escapedList.Count; i++)
        {
            rigidbodies.Remove(escapedList[i]);
        }
    }

	void FixedUpdate () 
    {
        for (int i = 0; i < rigidbodies.Count; i ++)
        {
            if (rigidbodies[i] == null)
            {
                continue;
            }
            Vector2 direction = (transform.position - rigidbodies[i].transform.position).normalized;
            direction *= -force;
            rigidbodies[i].velocity += direction;
        }
	}

    void OnTriggerEnter2D(Collider2D col)
    {
        Rigidbody2D colRb = null;
        colRb = col.gameObject.GetComponentInParent<Rigidbody2D>();
        if (colRb == null)
        {
            return;
        }
        if (ignoreList.Contains(colRb.gameObject))
        {
            return;
        }
        if (col.transform.root.GetComponentInChildren<TreasureChest>() != null)
        {
            return;
        }
        if (!GameController.pvp && GameController.coopOn && col.transform.root.GetComponentInChildren<Player> () != null) {
            return;
        }

        if (colRb.GetComponent<Entity>() == null && colRb.GetComponent<Projectile>() == null)
        {
            return;
        }
        if (colRb.GetComponent<Boss>() != null)
        {
            return;
        }


        if (!rigidbodies.Contains(colRb))
        {
            rigidbodies.Add(colRb);
        }
    }
}
