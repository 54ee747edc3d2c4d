/*
 * Adds the object to GameController.allies for its lifetime and removes it on destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class TelestrikeObject : MonoBehaviour
{
    public void Awake()
    {
        GameController.allies.Add(gameObject);
    }

    public void OnDestroy()
    {
        GameController.allies.Remove(gameObject);
    }
}
