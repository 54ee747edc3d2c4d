using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Arrows round the screen edge pointing to revealed points of interest (the exit and the special
/// rooms), one per indicator type, while the point is farther than hideDistance from the camera.
/// It sits on the GameUI canvas, so it is made after GameUI. An indicator uses the child named after
/// its type (an Image), or a new image when there is none.
/// </summary>
public class Compass : MonoBehaviour
{
	public enum CompassIndicatorType
	{
		Exit,
		SlotsRoom,
		TailorRoom,
		MiscRoom,
		Arcana,
		Relic,
		HealthPowerup
	}

	private class Indicator
	{
		public Vector3 targetPosition;
		public Transform targetTrans;
		public bool revealedByStageMap;
		public Image image;
	}

	private static Compass instance;

	/// <summary>
	/// Distance of the arrows from the centre, in canvas units.
	/// </summary>
	public float edgeRadius = 240f;
	/// <summary>
	/// World distance from the camera under which the point counts as on screen.
	/// </summary>
	public float hideDistance = 9f;
	public Color stageMapColor = new Color(1f, 1f, 1f, 0.5f);

	private Dictionary<CompassIndicatorType, Indicator> indicators = new Dictionary<CompassIndicatorType, Indicator>();

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;

		if (GameUI.Instance != null)
		{
			transform.SetParent(GameUI.Instance.transform, false);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
		}

		// Arrows of a previous floor go with its scene.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		foreach (CompassIndicatorType type in new List<CompassIndicatorType>(indicators.Keys))
		{
			Deactivate(type);
		}
	}

	/// <summary>
	/// Points an arrow of this type at the position, or at targetTrans while it exists. A point
	/// only revealed by the stage map is drawn faded.
	/// </summary>
	public void Activate(CompassIndicatorType type, Vector3 position, Transform targetTrans = null, bool revealedByStageMap = false)
	{
		Indicator indicator;
		if (!indicators.TryGetValue(type, out indicator))
		{
			indicator = new Indicator();
			indicator.image = GetIndicatorImage(type);
			indicators[type] = indicator;
		}

		indicator.targetPosition = position;
		indicator.targetTrans = targetTrans;
		indicator.revealedByStageMap = revealedByStageMap;
		indicator.image.color = revealedByStageMap ? stageMapColor : Color.white;
		UpdateIndicator(indicator);
	}

	public void Deactivate(CompassIndicatorType type)
	{
		Indicator indicator;
		if (indicators.TryGetValue(type, out indicator))
		{
			indicator.image.enabled = false;
			indicators.Remove(type);
		}
	}

	private void LateUpdate()
	{
		foreach (Indicator indicator in indicators.Values)
		{
			UpdateIndicator(indicator);
		}
	}

	private void UpdateIndicator(Indicator indicator)
	{
		if (indicator.targetTrans != null)
		{
			indicator.targetPosition = indicator.targetTrans.position;
		}

		Vector2 center = GameController.cameraController != null ? (Vector2)GameController.cameraController.transform.position : Vector2.zero;
		Vector2 toTarget = (Vector2)indicator.targetPosition - center;

		indicator.image.enabled = toTarget.magnitude > hideDistance;
		if (!indicator.image.enabled)
		{
			return;
		}

		Vector2 direction = toTarget.normalized;
		indicator.image.rectTransform.anchoredPosition = direction * edgeRadius;
		indicator.image.rectTransform.localEulerAngles = Globals.GetRotationVector(direction);
	}

	private Image GetIndicatorImage(CompassIndicatorType type)
	{
		Transform child = transform.Find(type.ToString());
		Image image = child != null ? child.GetComponent<Image>() : null;
		if (image == null)
		{
			GameObject imageObj = new GameObject(type.ToString(), typeof(RectTransform), typeof(Image));
			imageObj.transform.SetParent(transform, false);
			image = imageObj.GetComponent<Image>();
		}
		return image;
	}
}
