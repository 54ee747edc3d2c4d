/*
 * Finds the Entity on this object or its parent and reads that entity's public field named fsm by
 * reflection into parentFSM. It takes the Rigidbody2D from the entity, or from this object when
 * there is no entity.
 */
using System;
using System.Reflection;
using UnityEngine;

public class ComponentBase : MonoBehaviour
{
    public IFSM parentFSM;
    public Entity entityScript;
    public Rigidbody2D rigidbody2D;
    public GameObject parentObject;

    public virtual void Start()
    {
        entityScript = GetComponent<Entity>();
        if (entityScript == null && transform.parent != null)
        {
            entityScript = transform.parent.GetComponent<Entity>();
        }
        if (entityScript == null)
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
            return;
        }

        Type CurXR = entityScript.GetType();
        FieldInfo currentXRInfo = CurXR.GetField("fsm");
        try
        {
            // If there is no fsm field, the caught exception leaves parentFSM null.
            parentFSM = (IFSM)currentXRInfo.GetValue(Convert.ChangeType(entityScript, entityScript.GetType()));
        }
        catch (NullReferenceException)
        {
        }

        rigidbody2D = entityScript.GetComponent<Rigidbody2D>();
    }
}
