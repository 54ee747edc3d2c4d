/*
 * A plain class that drives a player's lower HUD. The constructor finds its child widgets and
 * links the equip menu, inventory menu and shared info window, then starts released and hidden.
 * Claim binds a player and shows the HUD, and Release unbinds and hides it. Update, called by its
 * owner, toggles the equip menu on its button and keeps the inventory menu and info window
 * matching the equip menu.
 */
using UnityEngine;

public class LowerHUD
{
	public LowerHUD(Transform hudTrans)
	{
		this.hudObj = hudTrans.gameObject;
		this.cooldownUI = hudTrans.Find("CooldownUI").GetComponent<CooldownUI>();
		this.equipMenu = hudTrans.Find("EquipMenu").GetComponent<EquipMenu>();
		this.stockSkill = hudTrans.Find("StockSkill").GetComponent<StockSkillUI>();
		this.inventoryMenu = hudTrans.Find("InventoryMenu").GetComponent<InventoryMenu>();
		this.infoWindow = hudTrans.Find("Info").gameObject;
		TextManager.AddUIRef("playerMenu-infoTitle", hudTrans.Find("Info/TitleBar/Text").GetComponent<UnityEngine.UI.Text>(), true);
		this.infoText = hudTrans.Find("Info/InfoText").GetComponent<UnityEngine.UI.Text>();
		TextManager.AddUIRef(string.Empty, this.infoText, true);
		this.infoWindow.SetActive(false);
		// Both menus get the same info window and text, so whichever has focus writes into one
		// shared panel.
		this.equipMenu.inventoryMenu = this.inventoryMenu;
		this.equipMenu.infoWindow = this.infoWindow;
		this.equipMenu.infoText = this.infoText;
		this.inventoryMenu.equipMenu = this.equipMenu;
		this.inventoryMenu.infoWindow = this.infoWindow;
		this.inventoryMenu.infoText = this.infoText;
		this.cooldownUI.stockSkill = this.stockSkill;
		// The stock skill widget reuses the cooldown UI's skill background sprites.
		this.stockSkill.skillBGSprites = this.cooldownUI.skillBGSprites;
		this.equipMenuActive = false;
		this.disableEquipMenu = false;
		this.Release();
	}

	public void Update()
	{
		if (this.player == null)
		{
			return;
		}
		this.HandleEquipMenu();
	}

	private void HandleEquipMenu()
	{
		// While disableEquipMenu is set, any open menus are closed once and the toggle button is
		// ignored.
		if (this.disableEquipMenu)
		{
			if (this.equipMenuActive)
			{
				this.equipMenuActive = false;
				this.equipMenu.ExitMenu(true);
				this.inventoryMenu.ExitMenu();
				this.infoWindow.SetActive(false);
			}
			return;
		}
		// The button works only while the player is enabled and its state machine is in Idle, Run
		// or Paused.
		if (this.player.inputDevice.GetButtonDown("EquipMenu") && (this.player.fsm.currentStateName == "Idle" || this.player.fsm.currentStateName == "Run" || this.player.fsm.currentStateName == "Paused") && this.player.enabled)
		{
			// The toggle starts from the equip menu's actual active flag, so a menu closed
			// elsewhere is still toggled correctly.
			this.equipMenuActive = this.equipMenu.gameObject.activeSelf;
			this.equipMenuActive = !this.equipMenuActive;
			if (this.equipMenuActive)
			{
				this.equipMenu.gameObject.SetActive(true);
				this.equipMenu.LoadEquipMenu(true);
			}
			else
			{
				this.equipMenu.ExitMenu(true);
			}
			this.cooldownUI.RefreshEntries();
		}
		// This runs every frame, but LoadMenu is called only while the inventory is inactive, so
		// it loads once each time the menu opens; when the equip menu closes, the inventory and
		// info window close too.
		if (this.equipMenu.gameObject.activeSelf)
		{
			if (!this.inventoryMenu.gameObject.activeSelf)
			{
				this.inventoryMenu.LoadMenu(this.player);
			}
			this.infoWindow.SetActive(true);
		}
		else
		{
			this.inventoryMenu.ExitMenu();
			this.infoWindow.SetActive(false);
		}
	}

	public void Claim(Player newPlayer)
	{
		this.player = newPlayer;
		this.cooldownUI.Claim(newPlayer);
		this.stockSkill.Claim(newPlayer);
		this.equipMenu.referencesFound = false;
		this.equipMenu.player = newPlayer;
		this.equipMenu.parentHUD = this;
		this.equipMenu.gameObject.SetActive(false);
		this.hudObj.SetActive(true);
	}

	public void Toggle(bool show = true)
	{
		this.hudObj.SetActive(show);
	}

	public void Show()
	{
		this.Toggle(true);
	}

	public void Hide()
	{
		this.Toggle(false);
	}

	public void Release()
	{
		// Unity's null check also treats a destroyed object as null, so Release does nothing once
		// the HUD object is gone.
		if (this.hudObj == null)
		{
			return;
		}
		this.player = null;
		this.cooldownUI.Release();
		this.stockSkill.Release();
		this.equipMenu.Release();
		this.hudObj.SetActive(false);
	}

	private GameObject hudObj;

	public CooldownUI cooldownUI;

	private EquipMenu equipMenu;

	public bool equipMenuActive;

	public bool disableEquipMenu;

	private InventoryMenu inventoryMenu;

	private GameObject infoWindow;

	private UnityEngine.UI.Text infoText;

	private StockSkillUI stockSkill;

	public Player player;
}
