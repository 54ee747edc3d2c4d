/*
 * Bundles what is known about one target (distance, entity, root and hurt-box positions and
 * transforms, and its game object), all set by the constructor.
 */
using UnityEngine;

public class TargetInfo
{
	public float distance;
	public Vector3 position;
	public Vector3 hurtBoxPosition;
	public Entity entity;
	public Transform transform;
	public Transform hurtBoxTransform;
	public GameObject gameObject;
	
	public TargetInfo(float dist, Vector3 pos, Vector3 hurtBoxPos, Entity entityScript, Transform trans, Transform hurtBoxTrans, GameObject gameObj)
	{
		distance = dist;
		position = pos;
		hurtBoxPosition = hurtBoxPos;
		entity = entityScript;
		transform = trans;
		hurtBoxTransform = hurtBoxTrans;
		gameObject = gameObj;
	}
}
