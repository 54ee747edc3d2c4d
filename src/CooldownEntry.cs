/*
 * Drives one skill slot's cooldown display by switching it between four visual states (disabled,
 * ready, not ready and cooling down), each a mix of active child objects, image colours, fill
 * amounts and a text label. The constructor finds the slot's children by name. SetSkill binds a
 * Player.SkillState or unbinds it. On each call, EntryUpdate reads the bound skill's cooldown data
 * and picks a state. The Ready and NotReady setters skip their work when the state is unchanged,
 * while both cooldown setters refresh fill and text on every call. Leaving the cooldown state asks
 * the owning CooldownUI for a ping on that skill.
 */
using UnityEngine;
using UnityEngine.UI;

public class CooldownEntry {
	private enum CooldownEntryState { Disabled, Ready, NotReady, Cooldown }

	GameObject skillBG;
	public Image skillBorder;
	Image skillButtonImage;
	Image skillIcon;
	GameObject skillBGInactive;
	Image skillBGOverlay;

	Player.SkillState skillState;
	Text skillCooldownText;
	CooldownUI cooldownUI;

	float remainingChargeCD;
	float remainingCD;
	/// <summary>
	/// Last applied state. The setters compare against it to skip repeated UI writes and to notice
	/// a move out of Cooldown, which triggers a ping.
	/// </summary>
	CooldownEntryState currentState;

	/// <summary>
	/// Needs children named SkillBG, SkillButton, SkillIcon, SkillBGInactive, SkillBGOverlay and
	/// SkillCooldown under parentTrans. If Find returns null for any of them, the chained access
	/// throws.
	/// </summary>
	public CooldownEntry(Transform parentTrans, CooldownUI newCooldownUI) {
		cooldownUI = newCooldownUI;
		skillBG = parentTrans.Find("SkillBG").gameObject;
		skillBorder = skillBG.GetComponent<Image>();
		skillButtonImage = parentTrans.Find("SkillButton").GetComponent<Image>();
		skillIcon = parentTrans.Find("SkillIcon").GetComponent<Image>();
		skillBGInactive = parentTrans.Find("SkillBGInactive").gameObject;
		skillBGOverlay = parentTrans.Find("SkillBGOverlay").GetComponent<Image>();
		skillCooldownText = parentTrans.Find("SkillCooldown").GetComponent<Text>();
		Disable();
	}

	public void EntryUpdate() {
		if(currentState == CooldownEntryState.Disabled || skillState == null) { return; }

		// While charging, charge skills use the charge display and other skills use the timed
		// countdown. Otherwise IsReady chooses between Ready and NotReady.
		if(skillState.cooldownRef.IsCharging) {
			if(skillState.isChargeSkill) {
				SetChargeCooldown();
			}
			else { SetCooldown(); }
		}
		else if(skillState.IsReady()) {
			// The border sprite is refreshed on every ready call because SetReady returns early
			// once the state is already Ready. This lets a change in the signature or empowered
			// flags still show.
			SetSkillBGSprite(skillState.isSignature, skillState.IsEmpowered);
			SetReady();
		}
		else { SetNotReady(); }
	}

	/// <summary>
	/// Marks the Cooldown state without checking the previous one and rewrites every charge visual
	/// on each call. The border fill shows the total charge percentage. When the cooldown reference
	/// is Ready, the slot shows the charge count, lit only if the skill itself is ready. Otherwise
	/// it counts down either the delay between charges or the recharge time.
	/// </summary>
	public void SetChargeCooldown() {
		currentState = CooldownEntryState.Cooldown;
		skillBorder.fillAmount = skillState.cooldownRef.TotalChargePercentage;
		skillBG.SetActive(true);
		skillBGInactive.SetActive(true);

		if(skillState.cooldownRef.Ready) {
			if(skillState.IsReady()) {
				// The flag is cleared before the request, so one queued flag yields one ping.
				if(skillState.cooldownRef.queueCDPing) {
					skillState.cooldownRef.queueCDPing = false;
					cooldownUI.RequestCDPing(skillState.skillID);
				}
				skillBGOverlay.enabled = false;
				skillIcon.color = Vector4.one;
				skillButtonImage.color = CooldownUI.fullColor;
			}
			else {
				skillBGOverlay.enabled = true;
				skillIcon.color = CooldownUI.transparent;
				skillButtonImage.color = CooldownUI.darkened;
			}
			skillCooldownText.text = skillState.cooldownRef.chargeCount.ToString();
		}
		else {
			skillBGOverlay.enabled = true;
			skillIcon.color = CooldownUI.transparent;
			skillButtonImage.color = CooldownUI.darkened;
			if(skillState.cooldownRef.OnChargeDelay) {
				remainingChargeCD = skillState.cooldownRef.RemainingDelayTime;
				// Fill is remaining over total, so it shrinks toward 0. For example, 1.5 s left of
				// a 3 s delay gives 0.5.
				skillBGOverlay.fillAmount = remainingChargeCD / skillState.cooldownRef.chargeDelayTime;
			}
			else {
				remainingChargeCD = skillState.cooldownRef.RemainingTime;
				skillBGOverlay.fillAmount = remainingChargeCD / skillState.cooldownRef.MaxTime;
			}
			// Under 10 seconds one decimal is shown, so 4.27 gives "4.3". From 10 up, whole
			// seconds are shown, so 12.4 gives "12".
			skillCooldownText.text = remainingChargeCD < 10 ? remainingChargeCD.ToString("0.0") : remainingChargeCD.ToString("0");
		}
	}

	public void SetNotReady() {
		if(currentState == CooldownEntryState.NotReady) { return; }

		skillBG.SetActive(false);
		skillBGInactive.SetActive(true);
		skillIcon.color = CooldownUI.transparent;
		skillBGOverlay.enabled = true;
		skillBGOverlay.fillAmount = 1;
		skillCooldownText.text = string.Empty;
		skillButtonImage.color = CooldownUI.darkened;
		// The ping fires only when leaving Cooldown. The null check covers calls made while no
		// skill is bound.
		if(currentState == CooldownEntryState.Cooldown && skillState != null) {
			cooldownUI.RequestCDPing(skillState.skillID);
		}
		currentState = CooldownEntryState.NotReady;
	}

	/// <summary>
	/// Signature takes priority over empowered. Indices 4, 2 and 0 are used, so skillBGSprites
	/// needs at least five entries.
	/// </summary>
	public void SetSkillBGSprite(bool isSignature, bool isEmpowered) {
		if(isSignature) {
			skillBorder.sprite = cooldownUI.skillBGSprites[4];
		}
		else if(isEmpowered) {
			skillBorder.sprite = cooldownUI.skillBGSprites[2];
		}
		else { skillBorder.sprite = cooldownUI.skillBGSprites[0]; }
	}

	public void SetReady() {
		if(currentState == CooldownEntryState.Ready) { return; }

		skillBG.SetActive(true);
		skillBGInactive.SetActive(false);
		skillIcon.color = Vector4.one;
		skillBGOverlay.enabled = false;
		skillBGOverlay.fillAmount = 0.01f;
		skillButtonImage.color = CooldownUI.fullColor;
		// Charge skills show the max charge count and a partial border. Other skills show a full
		// border and no text.
		if(skillState.isChargeSkill) {
			skillBorder.fillAmount = skillState.cooldownRef.TotalChargePercentage;
			skillCooldownText.text = skillState.cooldownRef.MaxChargeCount.ToString();
		}
		else {
			skillCooldownText.text = string.Empty;
			skillBorder.fillAmount = 1;
		}
		// A move from Cooldown straight to Ready pings just like a move to NotReady.
		if(currentState == CooldownEntryState.Cooldown) {
			cooldownUI.RequestCDPing(skillState.skillID);
		}
		currentState = CooldownEntryState.Ready;
	}

	public void SetCooldown() {
		// On entering Cooldown, the NotReady visuals are applied first as a base, then the state
		// is overwritten to Cooldown.
		if(currentState != CooldownEntryState.Cooldown) {
			SetNotReady();
			skillBGOverlay.enabled = true;
			currentState = CooldownEntryState.Cooldown;
		}
		remainingCD = skillState.cooldownRef.RemainingTime;
		// At exactly zero remaining time, the slot falls back to SetNotReady. Because the state is
		// Cooldown at that point, this also requests a ping.
		if(remainingCD == 0) {
			SetNotReady();
		}
		else {
			skillCooldownText.text = remainingCD < 10 ? remainingCD.ToString("0.0") : remainingCD.ToString("0");
			// Fill is the complement of TimePercentage. For example, 0.25 gives an overlay fill of
			// 0.75.
			skillBGOverlay.fillAmount = (1 - skillState.cooldownRef.TimePercentage);
		}
	}

	/// <summary>
	/// A null skill unbinds the slot and forces Disable. Otherwise the slot loads the icon, the key
	/// sprite for this slot and device, and the border sprite, then starts in NotReady until the
	/// next EntryUpdate.
	/// </summary>
	public void SetSkill(Player.SkillState newSkillState, ChaosInputDevice inputDev, int slot) {
		if(newSkillState == null) {
			skillState = null;
			Disable(true);
			return;
		}
		skillState = newSkillState;
		skillIcon.sprite = IconManager.GetSkillIcon(newSkillState.skillID);
		skillButtonImage.sprite = CooldownUI.GetKeySpriteFromSkillSlot(slot, inputDev);
		skillButtonImage.enabled = true;
		SetSkillBGSprite(newSkillState.isSignature, newSkillState.IsEmpowered);
		SetNotReady();
	}

	/// <summary>
	/// forceUpdate reapplies the disabled look even when the state is already Disabled. SetNotReady
	/// runs first and may ping if the slot was cooling down. Then the icon is swapped and the key
	/// image is hidden.
	/// </summary>
	public void Disable(bool forceUpdate = false) {
		if(!forceUpdate && currentState == CooldownEntryState.Disabled) { return; }

		SetNotReady();
		skillIcon.sprite = IconManager.GetSkillIcon("Disabled");
		skillButtonImage.enabled = false;
		skillCooldownText.text = string.Empty;
		currentState = CooldownEntryState.Disabled;
	}
}
