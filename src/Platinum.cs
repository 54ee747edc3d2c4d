/*
 * A platinum pickup. Awake gives it a random move speed between 12 and 15 and a 0.75 second
 * auto-pickup delay, then resets it. After the delay, the first player collider touching it
 * collects it: the item snaps to the player, the level and total counters rise, 1 is deposited
 * into the shared wallet, +1 is shown and the pickup animation and sound play. isCollected blocks
 * repeat collection until Reset.
 */
using UnityEngine;

public class Platinum : PickupItem
{
    public static Color platinumColor = new Color(0.8f,1f,1f,1f);
    Animator anim;
    SpriteRenderer sprite;
    ParticleSystem particleSystem;
    bool isCollected;

    public Platinum()
	{
	}

    public override void Awake()
    {
        base.Awake();
        anim = gameObject.GetComponent<Animator>();
        sprite = gameObject.GetComponent<SpriteRenderer>();
        particleSystem = transform.Find("Particle System").
            GetComponent<ParticleSystem>();
        movement.moveSpeedStat.SetInitialBaseValue(
            Random.Range(12f,15f));
        // Set before Reset, so Reset copies it into autoPickupDelayTimer.
        autoPickupDelay = 0.75f;

        Reset();
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // Touching the coin during the delay does nothing.
        if(autoPickupDelayTimer > 0f)
        {
            return;
        }

        if(col.gameObject.tag == "Player" && !isCollected)
        {
            isCollected = true;

            transform.position = col.transform.position;
            GameController.levelPlat++;
            GameController.totalPlat++;

            Player.platWallet.Deposit(1);
            OverheadNumberPool.DisplayOverheadNumber("+1",transform.position,
                platinumColor,OverheadNumber.defaultBorderColor,
                transform.position,transform);

            anim.Play("Pickup",-1,0f);
            SoundManager.PlayAudio("Gem");
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        BaseOnTriggerExit2D(col);
    }

    public override void Activate(bool disableActivationSFX = false)
    {
        base.Activate(disableActivationSFX);

        // disableActivationSFX mutes only the spawn sound.
        if(!disableActivationSFX)
        {
            SoundManager.PlayAudio("GemSpawn");
        }
    }

    public void Pickup()
    {
        // Emits a burst of 50 particles.
        particleSystem.Emit(50);
    }

    public override void Reset()
    {
        base.Reset();
        isCollected = false;
    }
}
