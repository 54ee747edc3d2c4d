using UnityEngine;

public class FollowTransform : MonoBehaviour {
    public Transform followTransform;
    public Vector3 followOffset;

    private Vector3 calcPosition;

    /// <summary>
    /// minMaxYPos holds the minimum in x and the maximum in y.
    /// </summary>
    public bool useMinMaxYPos; // whether to use min and max yPosition or not
    public Vector2 minMaxYPos; // values for min/max in y position
    public bool followCamera;
	
	void Start () {
		if (followCamera)
        {
            followTransform = GameController.cameraController.transform;
        }
	}

	void LateUpdate () {
		if (followTransform == null)
        {
            return;
        }

        calcPosition = followTransform.position + followOffset;
        if (useMinMaxYPos)
        {
            // return nothing if minimum y position is greater than the given position, or if the maximum position is less than the given position
            if (calcPosition.y < minMaxYPos.x || calcPosition.y > minMaxYPos.y)
            {
                return;
            }
        }

        transform.position = calcPosition;
	}
}
