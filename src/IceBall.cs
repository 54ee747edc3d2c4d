/*
 * Ice projectile held in a forming state until ReleaseIceBall gives it a direction. While it is
 * held, the base Update is skipped and the flight timer is refreshed each frame. The attack
 * collider is on during this time only if attackWhileForming is set. Release enables the collider,
 * switches to Idle and stops the form effect.
 */
using Chaos.AnimatorExtensions;

public class IceBall : Projectile
{
	[UnityEngine.HideInInspector]
	public bool attackWhileForming;

	private bool released;

	private bool particleEffectActive;

	private IcicleFormEffect icicleFormEffect;

	public override void Start()
	{
		base.Start();
		attackBox.collider.enabled = attackWhileForming;
		icicleFormEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
		icicleFormEffect.FollowTransform(transform);
		icicleFormEffect.Play(10, -10f, -1f, 3f, 0.3f, UnityEngine.Vector3.zero);
		particleEffectActive = true;
		impactAudioID = "IceShakeSingle";
		anim.Play("Form");
		SoundManager.PlayAudioWithDistance("WindHowlShort", transform.position);
	}

	public override void Update()
	{
		// The form effect stops once the Form animation is 60% played, if release has not already
		// stopped it.
		if (!released && particleEffectActive && anim.AnimPlayed(0.6f))
		{
			icicleFormEffect.Stop();
			particleEffectActive = false;
		}
		if (released || flagForReset)
		{
			base.Update();
		}
		else
		{
			// Keeps the flight time from running down while the ball is held.
			RefreshFlightTime();
		}
	}

	public void ReleaseIceBall(UnityEngine.Vector2 moveVec)
	{
		SoundManager.PlayAudioWithDistance("Shimmer", transform.position);
		released = true;
		attackBox.collider.enabled = true;
		moveVector = moveVec;
		anim.Play("Idle");
		icicleFormEffect.Stop();
		particleEffectActive = false;
	}

	public override void CallOnDisable()
	{
		base.CallOnDisable();
		// Stops the pooled effect if the ball is disabled while the effect is still active.
		if (particleEffectActive)
		{
			icicleFormEffect.Stop();
		}
	}
}
