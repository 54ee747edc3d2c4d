/*
 * Mirrors one player's stock skill slot and map shortcut on the HUD. Awake caches child images and
 * prompts by path and starts in the greyed-out look. Claim binds a player and Release unbinds it,
 * and Update does nothing while no player is bound. Each frame, Update compares the player's
 * stockSkill with the tracked ID to switch between the Activate and Disable looks, and enables the
 * map entry only in game scenes whose name lacks "Boss". RefreshUI applies the input-scheme button
 * sprites and the skill frame sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using Chaos;

public class StockSkillUI : MonoBehaviour {
    private Player player = null;
    /// <summary>
    /// Indexed by RefreshUI: 4 for a signature skill, 2 for an empowered one, otherwise 0, so the
    /// array needs at least five entries.
    /// </summary>
    public Sprite[] skillBGSprites;

    // local component references
    private bool stockSkillAvailable = false;
    private Image stockSkillImage;
    private Image stockSkillButtonImage;
    private Image stockSkillBG;
    private Image stockSkillBGOverlay;
    private Text equipPrompt;
    private Image mapBG;
    private Image mapBGOverlay;
    private Image mapButtonImage;
    private Text mapPrompt;
    /// <summary>
    /// The ID of the skill last seen by Update; a change triggers Activate so the icon follows
    /// skill swaps.
    /// </summary>
    private string currentStockSkillID;
    public void Claim(Player newPlayer){
        player = newPlayer;
        RefreshUI();
    }

    private bool refreshQueued = true;
    public void RefreshUI(){
        if (player == null)
            return;

        refreshQueued = true;
        
        stockSkillButtonImage.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "EquipMenu");
        
        // Signature takes priority over empowered when both are set.
        if (player.stockSkill != null) {
            // make sure background updates
            stockSkillBG.sprite = (player.stockSkill.isSignature) ? skillBGSprites[4] : (player.stockSkill.IsEmpowered) ? skillBGSprites[2] : skillBGSprites[0];
        }

        mapButtonImage.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Map");
    }

    public void Release(){
        player = null;
    }

    private void Awake(){
        player = null; 

        this.stockSkillImage = transform.Find("SkillEntry/SkillIcon").GetComponent<Image>();
        this.stockSkillButtonImage = transform.Find("SkillButton").GetComponent<Image>();
        this.stockSkillBG = transform.Find("SkillEntry/SkillBG").GetComponent<Image>();
        this.stockSkillBGOverlay = transform.Find("SkillEntry/SkillBGOverlay").GetComponent<Image>();
        this.equipPrompt = transform.Find("EquipPrompt").GetComponent<Text>();
        TextManager.AddUIRef("playerMenu-buttonPrompt", this.equipPrompt);

        this.mapBG = transform.Find("MapEntry/MapBG").GetComponent<Image>();
        this.mapBGOverlay = transform.Find("MapEntry/MapBGOverlay").GetComponent<Image>();
        this.mapButtonImage = transform.Find("MapButton").GetComponent<Image>();
        this.mapPrompt = transform.Find("MapPrompt").GetComponent<Text>();
        TextManager.AddUIRef("keyConfigMenu-map", this.mapPrompt);

        this.Disable();
    }

    private void Update(){
        if (player == null)
            return;

        if (this.player.stockSkill == null) {
            if (this.stockSkillAvailable == true) {
                this.Disable();
            }
        }
        else {
            // Activate runs when a skill appears after being absent, or when its ID differs from
            // the last one; for example, swapping one skill for another redraws the icon.
            if (this.stockSkillAvailable == false || (this.currentStockSkillID != this.player.stockSkill.skillID)) {
                this.Activate();
            }
            this.currentStockSkillID = this.player.stockSkill.skillID;
        }

        // Evaluated every frame, so entering or leaving a boss scene flips the map entry without a
        // refresh call.
        this.ToggleMap(Globals.InGameScene() && !Application.loadedLevelName.Contains("Boss"));   
    
        refreshQueued = false;
    }

    private void ToggleMap(bool givenStatus) {
        if (givenStatus) {
            this.mapBGOverlay.enabled = false;
            this.mapBG.color = CooldownUI.readyBorderColor;
            this.mapButtonImage.color = CooldownUI.transparent;
            this.mapPrompt.color = CooldownUI.transparent;
        }
        else {
            this.mapBGOverlay.enabled = true;
            this.mapBG.color = CooldownUI.notReadyBorderColor;
            this.mapButtonImage.color = CooldownUI.darkened;
            this.mapPrompt.color = CooldownUI.darkened;
        }
    }

    /// <summary>
    /// Ready look: overlay off, the ready border color, and the icon looked up from the skill ID.
    /// </summary>
    private void Activate() {
        this.stockSkillAvailable = true;
        this.stockSkillBGOverlay.enabled = false;
        this.stockSkillBG.color = CooldownUI.readyBorderColor;
        this.stockSkillImage.sprite = IconManager.GetSkillIcon( player.stockSkill.skillID );
        this.stockSkillButtonImage.color = CooldownUI.transparent;
        this.equipPrompt.color = CooldownUI.transparent;
    }

    /// <summary>
    /// Greyed look: overlay on, the not-ready border and the "Disabled" icon. It also clears
    /// stockSkillAvailable so Update can detect the next skill.
    /// </summary>
    private void Disable() {
        this.stockSkillAvailable = false;
        this.stockSkillBGOverlay.enabled = true;
        this.stockSkillBG.color = CooldownUI.notReadyBorderColor;
        this.stockSkillImage.sprite = IconManager.GetSkillIcon("Disabled");
        this.stockSkillButtonImage.color = CooldownUI.transparent;
        this.equipPrompt.color = CooldownUI.transparent;
    }
}
