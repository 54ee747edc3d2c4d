using Chaos.TransformExtensions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the small bars drawn over a unit (HealthBar, CastBar). The bar follows parentTrans;
/// once that is gone the bar destroys itself unless destroyOnNullParent is cleared (pooled bars).
/// Children (optional): "BarBG" (Image, placed by SetBarDimensions) and "BarBG/BarFill" (Image).
/// </summary>
public class MiniUIBar : MonoBehaviour
{
	public Transform parentTrans;
	public bool destroyOnNullParent = true;

	protected Image barBG;
	protected Image barFill;

	public virtual void Awake()
	{
		barBG = transform.FindAndGet<Image>("BarBG");
		barFill = transform.FindAndGet<Image>("BarBG/BarFill");
	}

	public virtual void LateUpdate()
	{
		if (parentTrans == null)
		{
			if (destroyOnNullParent)
			{
				Destroy(gameObject);
			}
			return;
		}
		transform.position = parentTrans.position;
	}

	/// <summary>
	/// Places the bar by its anchors in the bar's canvas: left and right edges, then bottom and
	/// top, each from 0 to 1.
	/// </summary>
	public void SetBarDimensions(float minX, float maxX, float minY, float maxY)
	{
		if (barBG == null)
		{
			return;
		}
		RectTransform barTrans = barBG.rectTransform;
		barTrans.anchorMin = new Vector2(minX, minY);
		barTrans.anchorMax = new Vector2(maxX, maxY);
		barTrans.offsetMin = Vector2.zero;
		barTrans.offsetMax = Vector2.zero;
	}

	/// <summary>
	/// The filled part, 0 to 1.
	/// </summary>
	public void SetFillValue(float value)
	{
		if (barFill != null)
		{
			barFill.fillAmount = Mathf.Clamp01(value);
		}
	}

	public void SetBarColor(Color color)
	{
		if (barFill != null)
		{
			barFill.color = color;
		}
	}

	public void SetBarVisible(bool visible)
	{
		if (barBG != null)
		{
			barBG.enabled = visible;
		}
		if (barFill != null)
		{
			barFill.enabled = visible;
		}
	}
}
