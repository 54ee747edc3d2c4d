/// <summary>
/// The run's gold (and the gold debt of a loan), shared by all players. Listeners hear of every
/// successful withdrawal.
/// </summary>
public class GoldWallet : Wallet
{
	public delegate void WithdrawEvent(int amount);
	public WithdrawEvent withdrawEventHandlers;

	public GoldWallet(int startBalance) : base(startBalance)
	{
	}

	public override bool Withdraw(int amount)
	{
		if (!base.Withdraw(amount))
			return false;

		if (withdrawEventHandlers != null)
			withdrawEventHandlers(amount);
		return true;
	}
}
