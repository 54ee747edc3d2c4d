using UnityEngine;

/// <summary>
/// Put on an attack or shield object: enemy projectiles that enter its trigger are negated (reset),
/// or, with reflectChance, sent back (mirrored off givenNormal when one is given, otherwise
/// straight back) to hit their own side. Projectiles of its own skill category, of its
/// parentObject, or (outside PvP) player-versus-player are left alone. Works only while enabled.
/// </summary>
public class NegateProjectiles : MonoBehaviour
{
	public delegate void ReflectEventHandler(NegateProjectiles negate, Collider2D other);
	public delegate void GlobalNegateEventHandler(NegateProjectiles negate, Collider2D other, Projectile projectile, string negateSkillCategory);

	// fired for every negate/reflect in the game, so handlers must filter by the category given
	public static GlobalNegateEventHandler globalNegateEventHandlers;
	public static GlobalNegateEventHandler globalReflectEventHandlers;

	public ReflectEventHandler reflectEventHandlers;

	// the side this negator fights for; when empty, the category of an Attack on this object
	public string skillCategory = string.Empty;
	public GameObject parentObject;
	public Vector2 givenNormal;
	// chance (0 to 1) that a projectile is reflected rather than negated
	public float reflectChance;
	public float reflectDamageModifier = 1f;

	public bool reflectProjectiles
	{
		get { return reflectChance >= 1f; }
		set { reflectChance = value ? 1f : 0f; }
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (!enabled || other == null)
			return;

		Projectile projectile = other.GetComponentInParent<Projectile>();
		if (projectile == null || projectile.attackBox == null || projectile.attackBox.atkInfo == null)
			return;

		string category = GetSkillCategory();
		string projectileCategory = projectile.attackBox.atkInfo.skillCategory;
		if (projectileCategory == category
			|| (parentObject != null && projectile.parentObject == parentObject)
			|| (!GameController.pvpOn && category.Contains("Player") && projectileCategory.Contains("Player")))
		{
			return;
		}

		if ((reflectChance >= 1f || Random.value < reflectChance) && Reflect(projectile, category))
		{
			PoolManager.GetPoolItem<ParticleEffect>("ReflectEffect").Emit(1, projectile.transform.position);
			SoundManager.PlayAudioWithDistance("ImpactNegate", projectile.transform.position);
			if (reflectEventHandlers != null)
				reflectEventHandlers(this, other);
			if (globalReflectEventHandlers != null)
				globalReflectEventHandlers(this, other, projectile, category);
			return;
		}

		if (projectile.ignoreNegate)
			return;

		PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Medium, transform.position, projectile.transform.position);
		SoundManager.PlayAudioWithDistance("ImpactNegate", projectile.transform.position);
		projectile.ResetProjectile();
		if (globalNegateEventHandlers != null)
			globalNegateEventHandlers(this, other, projectile, category);
	}

	/// <summary>
	/// Turns the projectile around and makes it this negator's: it takes this skill category and
	/// targets the other side's hurt boxes.
	/// </summary>
	private bool Reflect(Projectile projectile, string category)
	{
		Vector2 reflectedVector = givenNormal != Vector2.zero
			? Vector2.Reflect(projectile.moveVector, givenNormal.normalized)
			: -projectile.moveVector;
		if (reflectedVector == Vector2.zero || !projectile.OnReflect(reflectedVector, reflectDamageModifier))
			return false;

		AttackInfo atkInfo = projectile.attackBox.atkInfo;
		atkInfo.skillCategory = category;
		bool hitsEnemies = !category.Contains("Enemy");
		string newTarget = hitsEnemies ? Globals.enemyHBStr : Globals.allyHBStr;
		string oldTarget = hitsEnemies ? Globals.allyHBStr : Globals.enemyHBStr;
		if (!atkInfo.targetNames.Contains(newTarget))
			atkInfo.targetNames.Add(newTarget);
		if (!GameController.pvpOn)
			atkInfo.targetNames.Remove(oldTarget);
		return true;
	}

	private string GetSkillCategory()
	{
		if (!string.IsNullOrEmpty(skillCategory))
			return skillCategory;
		Attack attack = GetComponent<Attack>();
		if (attack != null && attack.atkInfo != null && attack.atkInfo.skillCategory != null)
			return attack.atkInfo.skillCategory;
		return string.Empty;
	}
}
