using System;

/// <summary>
/// A currency balance that never goes below zero nor above its cap. Kept in the save data.
/// </summary>
[Serializable]
public class Wallet
{
	public int balance;
	public int maxBalance;

	public Wallet(int startBalance, int maxBalance = int.MaxValue)
	{
		this.maxBalance = maxBalance;
		balance = Math.Clamp(startBalance, 0, maxBalance);
	}

	/// <summary>
	/// Anything above the cap is lost.
	/// </summary>
	public virtual void Deposit(int amount)
	{
		if (amount <= 0)
			return;
		balance = (int)Math.Min((long)balance + amount, maxBalance);
	}

	/// <summary>
	/// Takes the amount only if the balance covers it; false leaves the balance unchanged.
	/// </summary>
	public virtual bool Withdraw(int amount)
	{
		if (amount < 0 || amount > balance)
			return false;
		balance -= amount;
		return true;
	}
}
