/*
 * A mini UI bar that follows a Health component's percentage each frame and starts in a dark red
 * tint. It hides its canvas after losing its parent transform, unless it is set to be destroyed
 * instead.
 */
using UnityEngine;

public class HealthBar : MiniUIBar
{
	public static GameObject Prefab
	{
		get
		{
			return HealthBar.prefab ?? (HealthBar.prefab = ChaosBundle.Get("Assets/Prefabs/UI/HealthBar.prefab"));
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.SetBarColor(this.defaultHealthColor);
	}

	public override void LateUpdate()
	{
		base.LateUpdate();
		if (this.parentTrans == null && !this.destroyOnNullParent)
		{
			this.canvas.enabled = false;
		}
	}

	private void Update()
	{
		if (this.parentHealth == null)
		{
			return;
		}
		// Without a parent Health the fill is left unchanged.
		this.SetFillValue(this.parentHealth.HealthPercentage);
	}

	private static GameObject prefab;

	public Canvas canvas;

	public Health parentHealth;

	private Color defaultHealthColor = new Color(0.6f, 0f, 0f, 0.8f);
}
