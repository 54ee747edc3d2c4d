/*
 * On activation, drops 250 gold at the parent's position. On the next scene load it adds 250 to
 * the debt wallet, and in each game scene with debt it charges 10 percent interest, rounded up.
 * The item removes itself once a withdrawal leaves the debt at zero or below.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BankLoan : Item {
	public static string staticID = "BankLoan";
	int CurrentDebt { get { return Player.goldDebtWallet.balance; } }
	int loanAmount = 250;
	float loanInterestRate = 0.1f;
	bool debtAdded;

	public BankLoan() {
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
	}

	public override void Activate() {
		LootManager.DropGold(parentEntity.transform.position, loanAmount);
		debtAdded = false;
		UpdateItemBar(ItemStatusBar.ItemState.Active);
		SetEventHandlers(true);
	}

	public override void Deactivate() {
		RemoveFromItemBar();
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus) {
		SceneManager.sceneLoaded -= OnSceneLoaded;
		Player.goldDebtWallet.withdrawEventHandlers -= OnWithdraw;
		if (givenStatus) {
			SceneManager.sceneLoaded += OnSceneLoaded;
			Player.goldDebtWallet.withdrawEventHandlers += OnWithdraw;
		}
	}

	private void OnWithdraw(int givenAmount) {
		if (CurrentDebt <= 0 && parentEntity != null) {
			parentEntity.inventory.RemoveItem(staticID, true);
		}
	}

	public void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode) {
		if (!debtAdded) {
			debtAdded = true;
			Player.goldDebtWallet.Deposit(loanAmount);
		}
		if (Globals.InGameScene() && CurrentDebt > 0) {
			// Example: a debt of 250 adds 25, making 275; the next game scene adds ceil(27.5) =
			// 28.
			Player.goldDebtWallet.Deposit(Mathf.CeilToInt(CurrentDebt * loanInterestRate));
		}
	}
}
