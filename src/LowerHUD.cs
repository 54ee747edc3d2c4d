using UnityEngine;

// Token: 0x0200026E RID: 622
public class LowerHUD
{
	// Token: 0x060012A9 RID: 4777 RVA: 0x00073D7C File Offset: 0x0007217C
	public LowerHUD(Transform hudTrans)
	{
		// Each child is looked up by a fixed path. If a path is missing, Find returns null and the
		// GetComponent call throws, so construction fails.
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
		// The equip and inventory menus share one info window and one text, so whichever menu has
		// focus writes the description.
		this.equipMenu.inventoryMenu = this.inventoryMenu;
		this.equipMenu.infoWindow = this.infoWindow;
		this.equipMenu.infoText = this.infoText;
		this.inventoryMenu.equipMenu = this.equipMenu;
		this.inventoryMenu.infoWindow = this.infoWindow;
		this.inventoryMenu.infoText = this.infoText;
		this.cooldownUI.stockSkill = this.stockSkill;
		// The stock skill display uses the same background sprites as the cooldown UI.
		this.stockSkill.skillBGSprites = this.cooldownUI.skillBGSprites;
		this.equipMenuActive = false;
		this.disableEquipMenu = false;
		// The HUD starts hidden and has no player until Claim is called.
		this.Release();
	}

	// Token: 0x060012AA RID: 4778 RVA: 0x00073ED9 File Offset: 0x000722D9
	public void Update()
	{
		// Nothing runs until Claim has set a player.
		if (this.player == null)
		{
			return;
		}
		this.HandleEquipMenu();
	}

	// Token: 0x060012AB RID: 4779 RVA: 0x00073EF4 File Offset: 0x000722F4
	private void HandleEquipMenu()
	{
		// While disabled, any open menus are closed once and the toggle input is ignored.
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
		// The menu can only be toggled in the Idle, Run or Paused states, and only while the
		// player is enabled.
		if (this.player.inputDevice.GetButtonDown("EquipMenu") && (this.player.fsm.currentStateName == "Idle" || this.player.fsm.currentStateName == "Run" || this.player.fsm.currentStateName == "Paused") && this.player.enabled)
		{
			// This reads the real visibility, not the flag, because the menus can close themselves
			// (InventoryMenu calls ExitMenu). The flag can therefore be stale.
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
		// The inventory menu and info window follow the equip menu's visibility every frame.
		// LoadMenu runs only while the inventory is inactive, so the menu is not rebuilt each
		// frame.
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

	// Token: 0x060012AC RID: 4780 RVA: 0x000740A0 File Offset: 0x000724A0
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

	// Token: 0x060012AD RID: 4781 RVA: 0x0007410B File Offset: 0x0007250B
	public void Toggle(bool show = true)
	{
		this.hudObj.SetActive(show);
	}

	// Token: 0x060012AE RID: 4782 RVA: 0x00074119 File Offset: 0x00072519
	public void Show()
	{
		this.Toggle(true);
	}

	// Token: 0x060012AF RID: 4783 RVA: 0x00074122 File Offset: 0x00072522
	public void Hide()
	{
		this.Toggle(false);
	}

	// Token: 0x060012B0 RID: 4784 RVA: 0x0007412B File Offset: 0x0007252B
	public void Release()
	{
		// Unity's null check is also true for a destroyed object, so Release does nothing once the
		// HUD object is gone.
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

	// Token: 0x04001531 RID: 5425
	private GameObject hudObj;

	// Token: 0x04001532 RID: 5426
	public CooldownUI cooldownUI;

	// Token: 0x04001533 RID: 5427
	private EquipMenu equipMenu;

	// Token: 0x04001534 RID: 5428
	public bool equipMenuActive;

	// Token: 0x04001535 RID: 5429
	public bool disableEquipMenu;

	// Token: 0x04001536 RID: 5430
	private InventoryMenu inventoryMenu;

	// Token: 0x04001537 RID: 5431
	private GameObject infoWindow;

	// Token: 0x04001538 RID: 5432
	private UnityEngine.UI.Text infoText;

	// Token: 0x04001539 RID: 5433
	private StockSkillUI stockSkill;

	// Token: 0x0400153A RID: 5434
	public Player player;
}
