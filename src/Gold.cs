/*
 * A pickup coin that pays the player's gold debt before adding to the wallet. SetValue picks a
 * tier color and a value of 1, 5 or 10. Awake caches components and sets a random move speed of 12
 * to 15 with a 0.5-second auto-pickup delay. After that delay, the first Player-tagged trigger
 * contact collects the coin once. Reset clears the collected flag so a reused coin can be picked
 * up again.
 */
using UnityEngine;

public class Gold : PickupItem
{
    public Color bronzeColor;
    public Color silverColor;
    public Color goldColor;
    public const int bronzeCoinValue = 1;
    public const int silverCoinValue = 5;
    public const int goldCoinValue = 10;

    private Animator anim;
    private SpriteRenderer sprite;
    private ParticleSystem particleSystem;

    public static Color goldTextColor = new Color(0.9f, 0.85f, 0f, 1f);
    public static Color debtTextColor = new Color(0.7f, 0.65f, 0f, 1f); 
    public int value = 0;
    private bool isCollected = false;

    private int debtValue;

    public override void Awake()
    {
        base.Awake();

        anim = gameObject.GetComponent<Animator>();
        sprite = gameObject.GetComponent<SpriteRenderer>();
        // Requires a child named Particle System that has a ParticleSystem component.
        particleSystem = transform.Find("Particle System").GetComponent<ParticleSystem>();

        movement.moveSpeedStat.SetInitialBaseValue(Random.Range(12f, 15f));
        autoPickupDelay = 0.5f;

        Reset();
    }

    public override void Activate(bool disableActivationSFX = false)
    {
        base.Activate(disableActivationSFX);

        if (!disableActivationSFX)
            SoundManager.PlayAudio("GoldSpawn");
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if (autoPickupDelayTimer > 0)
            return;

        if (!isCollected && col.gameObject.tag == "Player")
        {
            // The flag keeps OnTriggerStay2D, which fires every physics step during contact, from
            // collecting the same coin twice.
            isCollected = true;
            transform.position = col.transform.position;

            // Unload debt
            debtValue = Player.goldDebtWallet.balance;
            // Example: a 10-value coin with debt 4 clears the debt and deposits 6; a 5-value coin
            // with debt 8 cuts the debt to 3, shows +5 and deposits nothing. Level and total gold
            // then grow only by what is left.
            if (debtValue > 0)
            {
                if (value >= debtValue)
                {
                    value -= debtValue;
                    Player.goldDebtWallet.Withdraw(Player.goldDebtWallet.balance);
                }
                else
                {
                    Player.goldDebtWallet.Withdraw(value);
                    SoundManager.PlayAudio("CoinDebt");
                    OverheadNumberPool.DisplayOverheadNumber("+" + value, transform.position, goldTextColor, OverheadNumber.defaultBorderColor, transform.position, transform, 0.5f, false, OverheadNumberIcon.None, CritType.Default);
                    value = 0;
                }
            }

            // Add to level and total gold
            GameController.levelGold += value;
            GameController.totalGold += value;

            // Check if there's still remaining gold after unloading debt
            if (value > 0)
            {
                // Play positive sound
                Player.goldWallet.Deposit(value);
                OverheadNumberPool.DisplayOverheadNumber("+" + value, transform.position, goldTextColor, OverheadNumber.defaultBorderColor, transform.position, transform, 0.5f, false, OverheadNumberIcon.None, CritType.Default);
                SoundManager.PlayAudio("Coin");
            }

            anim.Play("Pickup", -1, 0f);
        }
    }

    public void SetValue(CoinType coinType = CoinType.Bronze)
    {
        switch (coinType)
        {
            case CoinType.Bronze:
                sprite.color = bronzeColor;
                value = bronzeCoinValue;
                break;
            case CoinType.Silver:
                sprite.color = silverColor;
                value = silverCoinValue;
                break;
            case CoinType.Gold:
                sprite.color = goldColor;
                value = goldCoinValue;
                break;
            // An unknown coin type keeps the previous color and value.
            default:
                break;
        }

        anim.Play("Spin");
    }

    public void Pickup()
    {
        // Particles take the coin's current tint, which SetValue sets.
        particleSystem.startColor = sprite.color;
        particleSystem.Emit(6);
    }

    public override void Reset()
    {
        base.Reset();
        isCollected = false;
    }
}
