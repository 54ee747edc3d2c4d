/// <summary>
/// Platinum, kept between runs and capped at 999. Listeners may change or cancel a deposit before
/// it is made.
/// </summary>
public class PlatWallet : Wallet
{
	public const int maxPlatinum = 999;

	public delegate void PreDepositEvent(ref int amount);
	public PreDepositEvent preDepositEventHandlers;

	public PlatWallet(int startBalance) : base(startBalance, maxPlatinum)
	{
	}

	public override void Deposit(int amount)
	{
		if (preDepositEventHandlers != null)
			preDepositEventHandlers(ref amount);

		base.Deposit(amount);
	}
}
