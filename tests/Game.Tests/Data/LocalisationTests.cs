/*
 * Checks that switching language reloads the texts and fonts, rewrites labels registered with
 * TextManager, and reloads DialogManager's skill, speaker and dialog tables. The finally block
 * puts English back so that later tests start in English, since they share TextManager's static
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class LocalisationTests
	{
		[Fact]
		public void J07_SetLanguageLoadsTheLanguagesTextsAndRewritesRegisteredLabels()
		{
			DataHost.Begin();
			try
			{
				// GameController.LoadCoreDependencies, then a label of the pause menu registering itself.
				TextManager.SetLanguage(ChaosLang.English);
				Text label = Host.Make<Text>("Resume");
				label.fontSize = 20;
				TextManager.AddUIRef("pauseMenu-resume", label);
				DialogManager box = DataHost.DialogBox();
				Assert.Equal("Resume", label.text);
				Assert.Equal("MunroSmall", label.font.name);

				// OptionsMenu's language change.
				label.text = "stale";
				TextManager.SetLanguage(ChaosLang.Japanese);
				box.InitDialogDicts(ChaosLang.Japanese);

				Assert.Equal("Resume", label.text);
				Assert.Equal("NotoSansCJKsc-Medium", label.font.name);
				Assert.Equal(15, label.fontSize);
				Assert.Equal(0.9f, label.lineSpacing, 3);
				Assert.Equal("Fireball", TextManager.GetSkillName(global::Player.ShootFireball.staticID));
				Assert.Equal("Mirror", DialogManager.speakerDict["Mirror"].displayName);
				Assert.Equal("Welcome to my jewelry stand.", DialogManager.dialogDict["Jeweler-Hub"].messages[0].message);
			}
			finally
			{
				TextManager.SetLanguage(ChaosLang.English);
			}
		}
	}
}
