/*
 * Drives one player's status bar. Each frame it reads the bound player's health and overdrive and
 * updates fill images, text and colours. ClaimPlayerStatusBar picks bar 0 or 1 from GameController
 * by playerID, binds the player, and stores the bar's item window in the static ItemWindows array.
 * Lost health shows as a trailing hurt fill that drains down, and low health blinks the background
 * and portrait red. When the bound player becomes null, Update releases and hides the bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusBar : MonoBehaviour
{
#region Constants
/// <summary>
/// Health fill fraction at or below which blinking starts, e.g. 30 of 100 HP.
/// </summary>
public static float healthBlinkThreshold = 0.3f;
float healthUpdateDelayTime = 1.5f;
#endregion

#region Fields
int healthDelayStopwatchID = -1;
Player player = null;
Image statusBarBG = null;
Image playerPortrait = null;
bool initialized = false;

Image HPBarFill = null;
Image HPBarHurtFill = null;
Text HPText = null;
float currentHealth = 0f;
float prevHealth = 0f;
float changingHealth = 0f;
bool isHealthChanging = false;
bool healthLowAudioPlayed = false;
float blinkSpeed = 0f;
float healthColorLerpValue = 0f;
bool healthLerpDown = false;
Canvas canvas = null;

Image overdriveBarFill = null;
Color overdriveFadeColor = Color.white;
bool overdriveFadeOut = false;
public ItemStatusBar itemStatusBar = null;
public ItemStatusBar.ItemWindow ItemWindow = null;
/// <summary>
/// Created lazily through ItemWindows, sized to GameController.maxPlayerCount, and filled by
/// playerID.
/// </summary>
public static ItemStatusBar.ItemWindow[] _itemWindows = null;
#endregion

#region Properties
public static ItemStatusBar.ItemWindow[] ItemWindows
{
	get
	{
		if( _itemWindows == null)
		{
			_itemWindows = new ItemStatusBar.ItemWindow[GameController.maxPlayerCount];
		}
		return _itemWindows;
	}
}
#endregion

#region MonoBehaviour Methods
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		canvas = GetComponent<Canvas>();
		Transform HealthBar = transform.Find("HealthBar");
		statusBarBG = HealthBar.Find("StatusBarBG").GetComponent<Image>();
		HPText = HealthBar.Find("HPText").GetComponent<Text>();
		HPBarHurtFill = HealthBar.Find("HPBarHurtFill").GetComponent<Image>();
		HPBarFill = HPBarHurtFill.transform.Find("HPBarFill").GetComponent<Image>();
		playerPortrait = HealthBar.Find("PlayerPortrait").GetComponent<Image>();
		overdriveBarFill = HealthBar.Find("OverdriveBarFill").GetComponent<Image>();

		// Obtaining references to the item windows
		itemStatusBar = transform.Find("ItemBar").GetComponent<ItemStatusBar>();
	}

	public static PlayerStatusBar ClaimPlayerStatusBar( Player newPlayer )
	{
		PlayerStatusBar psb = null;
		// Any ID other than 0 takes bar 1.
		if( newPlayer.playerID == 0 )
		{
			psb = GameController.playerStatusBars[0];
		}
		else
		{
			psb = GameController.playerStatusBars[1];
		}

		psb.Claim(newPlayer);
		// Assign the correct player ID and set each ItemStatusBar's itemWindow's appropriately
		ItemWindows[newPlayer.playerID] = psb.itemStatusBar.itemWindow;
		psb.itemStatusBar.playerID = newPlayer.playerID;
		psb.itemStatusBar.itemWindow.playerID = newPlayer.playerID;

		// Only player 1's item window is initialized here, using the item bar's transform and its
		// ItemStatusBar.
		if( newPlayer.playerID == 1 )
		{
			psb.itemStatusBar.itemWindow.playerID = newPlayer.playerID;
			psb.itemStatusBar.itemWindow.Initialize( psb.itemStatusBar.transform, psb.itemStatusBar );
		}

		return psb;
	}

	void Claim( Player player )
	{
		Reset();
		this.player = player;
		// Copies the material so that setting _PaletteIndex tints only this portrait, not others
		// that share the asset.
		Material portraitMaterial = Object.Instantiate( playerPortrait.material );
		portraitMaterial.SetFloat( "_PaletteIndex", player.outfitColorIndex );
		playerPortrait.material = portraitMaterial;
		// A one-time shift for bars claimed by a player ID above 0: ItemBar moves right by 264
		// units and every other child by 366. The initialized flag stops later claims from
		// shifting them again.
		if( initialized == false && player.playerID > 0 )
		{
			foreach( Transform child in transform )
			{
				RectTransform childRT = child.GetComponent<RectTransform>();
				if( childRT.gameObject.name == "ItemBar" )
				{
					childRT.anchoredPosition = new Vector2( childRT.anchoredPosition.x + 264f, childRT.anchoredPosition.y );
				}
				else
				{
					childRT.anchoredPosition = new Vector2( childRT.anchoredPosition.x + 366f, childRT.anchoredPosition.y );
				}
			}
			initialized = true;
		}
		canvas.enabled = true;
		gameObject.SetActive(true);
	}

	void Release()
	{
		Reset();
		canvas.enabled = false;
		gameObject.SetActive(false);
	}

	void Reset()
	{
		player = null;
		isHealthChanging = false;
		changingHealth = 0f;
		currentHealth = 0f;
		prevHealth = 0f;

		if( itemStatusBar != null )
		{
			itemStatusBar.playerID = -1;
		}
	}

	void Update()
	{
		if( player == null )
		{
			// Releases only while active, so the release runs once after the player is gone.
			if( gameObject.activeSelf == true )
			{
				Release();
			}
			return;
		}
		HandleHealth();
		HandleOverdrive();
	}
#endregion

	void HandleHealth()
	{
		currentHealth = player.health.healthStat.CurrentValue;
		// if current health is less than prev health, then that means we got hurt and changingHealth needs to be updated
		if( currentHealth < prevHealth )
		{
			// A new instance of a player getting hurt has begun and changingHealth should be reset
			if( ChaosStopwatch.Check( healthDelayStopwatchID ) )
			{
				// When Check is true, the trailing value jumps to the pre-hit health. Otherwise it
				// keeps its older, higher value, and each hit restarts the delay stopwatch.
				changingHealth = prevHealth;
			}
			healthDelayStopwatchID = ChaosStopwatch.Begin( healthUpdateDelayTime );
		}
		// Drains 25 health per second while above current health; going from 80 down to 50 takes
		// about 1.2 seconds.
		changingHealth -= changingHealth > currentHealth ? Time.deltaTime * 25f : 0f;
		prevHealth = currentHealth;

		HPBarFill.fillAmount = player.health.HealthPercentage;
		// Divided by the modified maximum, so 80 of 100 gives a fill of 0.8.
		HPBarHurtFill.fillAmount = changingHealth / player.health.healthStat.ModifiedValue;
		HPText.text = ( (int)currentHealth ).ToString() + "/" + ( (int)player.health.healthStat.ModifiedValue ).ToString();

		// Zero is excluded so an empty bar does not blink.
		if( HPBarFill.fillAmount <= healthBlinkThreshold && HPBarFill.fillAmount != 0 )
		{
			// The blink rate grows as health falls, with a floor of 0.1 × 22 = 2.2; at a fill of
			// 0.05 it is 0.25 × 22 = 5.5.
			blinkSpeed = Mathf.Max(healthBlinkThreshold - HPBarFill.fillAmount,0.1f) * 22f;
			if( healthColorLerpValue >= 1f )
			{
				healthLerpDown = true;
			}
			if( healthColorLerpValue <= 0f )
			{
				healthLerpDown = false;
			}

			healthColorLerpValue += blinkSpeed * Time.deltaTime * (healthLerpDown? -1 : 1);
			statusBarBG.color = Color.Lerp( Color.white, Color.red, healthColorLerpValue );
			playerPortrait.color = statusBarBG.color;
			// The warning sound plays once for each low-health stretch and never while loading;
			// the else branch re-arms it.
			if( healthLowAudioPlayed == false && LoadingScreen.loading == false )
			{
				healthLowAudioPlayed = true;
				SoundManager.PlayAudio("HealthLow", 1f, false, -1f, -1f);
			}
		}
		else
		{
			statusBarBG.color = Color.white;
			playerPortrait.color = Color.white;
			healthLowAudioPlayed = false;
		}
	}

	void HandleOverdrive()
	{
		float overdrivePercent = player.OverdrivePercentage;
		overdriveBarFill.fillAmount = overdrivePercent;
		if( player.overdriveReady == true )
		{
			overdriveBarFill.color = overdriveFadeColor;
			// While overdrive is ready, alpha bounces between 0.4 and 1 at 2.5 per second.
			if( overdriveFadeColor.a >= 1f )
			{
				overdriveFadeOut = true;
			}
			else if( overdriveFadeColor.a <= 0.4f )
			{
				overdriveFadeOut = false;
			}
			overdriveFadeColor.a += Time.deltaTime*2.5f* (overdriveFadeOut? -1:1);

		}
		else
		{
			// Resetting alpha means the next ready state starts fading out from full.
			overdriveFadeColor.a = 1f;
			overdriveBarFill.color = Color.white;
		}
	}
}
