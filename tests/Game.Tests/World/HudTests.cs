using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The in-game HUD: status bar, lower HUD, stage banner and damage numbers.</summary>
	public class HudTests
	{
		[Fact]
		public void J38_StatusBarLowerHudBannerAndDamageNumbers()
		{
			WorldHost.Begin("Earth");
			global::Player player = PlayerHost.Spawn();
			PlayerStatusBar bar = GameController.playerStatusBars[0];
			Assert.Same(bar, player.statusBar);
			Assert.Same(player, GameUI.P1Hud.player);

			// Hurt: the status bar shows what is left.
			WorldHost.Wound(player, 100);
			EngineLoop.Step(2);
			Assert.Equal("400/500", bar.transform.Find("HealthBar/HPText").GetComponent<Text>().text);
			Assert.Equal(0.8f, bar.transform.Find("HealthBar/HPBarHurtFill/HPBarFill").GetComponent<Image>().fillAmount);

			// A dash: its slot on the lower HUD counts its cooldown down.
			Assert.True(EngineLoop.RunUntil(() => player.fsm.currentStateName == "Idle", 120));
			Input.SetKey(KeyCode.Space, true);
			EngineLoop.Step(2);
			Input.SetKey(KeyCode.Space, false);
			EngineLoop.Step(2);
			Transform slot = GameObject.Find("P1LowerHUD").transform.Find("CooldownUI/SkillEntry1");
			Assert.Equal("Dash", player.assignedSkills[1].skillID);
			Assert.Equal(player.assignedSkills[1].cooldownRef.RemainingTime.ToString("0.0"), slot.Find("SkillCooldown").GetComponent<Text>().text);
			Assert.True(slot.Find("SkillBGOverlay").GetComponent<Image>().enabled);

			// The stage banner.
			GameController.stageTitleUI.Announce("Earth 1-1", 1f);
			EngineLoop.Step(3);
			Assert.Equal("Earth 1-1", GameController.stageTitleUI.transform.Find("StageTitle").GetComponent<Text>().text);
			Assert.Equal("Earth 1-1", StageTitleUI.stageTitle);
			Assert.True(GameController.stageTitleUI.anim.GetCurrentAnimatorStateInfo(0).IsName("Announce"));

			// Two blows to an enemy in a frame: their damage floats over it as one number.
			WorldHost.EnemyPrefab("Knight", typeof(Knight), 100f);
			Knight knight = (Knight)Enemy.Spawn(Enemy.EName.Knight, new Vector3(6f, 0f, 0f));
			Assert.True(EngineLoop.RunUntil(() => knight.gameObject.activeSelf, 300));
			WorldHost.Wound(knight, player, 12);
			WorldHost.Wound(knight, player, 7);
			EngineLoop.Step(1);
			Assert.Contains(Object.FindObjectsOfType<OverheadNumber>(), n => n.transform.Find("Canvas/Damage").GetComponent<Text>().text == "19");
		}
	}
}
