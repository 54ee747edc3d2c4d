using UnityEngine;

// Token: 0x0200030D RID: 781
public class HealthBar : MiniUIBar
{
	// Token: 0x170002BA RID: 698
	// (get) Token: 0x0600151F RID: 5407 RVA: 0x00087EF6 File Offset: 0x000862F6
	public static GameObject Prefab
	{
		get
		{
			// The prefab is loaded from the bundle on first access and cached after that.
			return HealthBar.prefab ?? (HealthBar.prefab = ChaosBundle.Get("Assets/Prefabs/UI/HealthBar.prefab"));
		}
	}

	// Token: 0x06001520 RID: 5408 RVA: 0x00087F1B File Offset: 0x0008631B
	public override void Awake()
	{
		base.Awake();
		this.SetBarColor(this.defaultHealthColor);
	}

	// Token: 0x06001521 RID: 5409 RVA: 0x00087F2F File Offset: 0x0008632F
	public override void LateUpdate()
	{
		base.LateUpdate();
		// If the parent transform is gone and the bar is not set to destroy itself, the canvas is
		// hidden instead.
		if (this.parentTrans == null && !this.destroyOnNullParent)
		{
			this.canvas.enabled = false;
		}
	}

	// Token: 0x06001522 RID: 5410 RVA: 0x00087F54 File Offset: 0x00086354
	private void Update()
	{
		// With no Health bound, the bar keeps its last fill.
		if (this.parentHealth == null)
		{
			return;
		}
		this.SetFillValue(this.parentHealth.HealthPercentage);
	}

	// Token: 0x0400167D RID: 5757
	private static GameObject prefab;

	// Token: 0x0400167E RID: 5758
	public Canvas canvas;

	// Token: 0x0400167F RID: 5759
	public Health parentHealth;

	// Token: 0x04001680 RID: 5760
	private Color defaultHealthColor = new Color(0.6f, 0f, 0f, 0.8f);
}
