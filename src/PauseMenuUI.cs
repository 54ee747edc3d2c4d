/*
 * Runs the pause menu. TogglePause flips the paused state, freezing time, players, music and the
 * equip menus and blurring the camera. While paused, Update polls confirm and direction input to
 * move a highlight over four text options and acts on the chosen one. The title-screen and quit
 * options go through a two-step handshake with ConfirmHandlerUI, and the menu drops focus until
 * that request ends. The options entry hands control to OptionsMenu and waits for its
 * releaseControlToParent flag before taking focus back. Option references are looked up on the
 * first toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using Chaos;

public class PauseMenuUI : MonoBehaviour
{
#region Fields
	/// <summary>
	/// The order matches currentIndex: 0 resume, 1 title screen, 2 options, 3 quit, which the
	/// switch in Update relies on.
	/// </summary>
	List<Text> pauseMenuOptions = new List<Text>();
	public bool hasFocus = false;
	public bool paused = false;
	int currentIndex = 0;
	int previousIndex = 0;
	int optionsCount = 0;
	bool inputReceived = false;
	bool optionClicked = false;
	int inputVal = 0;
	bool refsFound = false;

	OptionsMenu optionsMenu = null;
	bool confirmationRequested = false;
	bool confirmationStatus = false;
	Text titleScreenText = null;
#endregion

#region MonoBehaviour Methods
	void GetOptionRefs()
	{
		Text Resume = transform.Find("Resume/Text").GetComponent<Text>();
		Text Options = transform.Find("Options/Text").GetComponent<Text>();
		Text Quit = transform.Find("Quit/Text").GetComponent<Text>();
		titleScreenText = transform.Find("TitleScreen/Text").GetComponent<Text>();
		TextManager.AddUIRef("pauseMenu-title", transform.Find("Title").GetComponent<Text>() );
		TextManager.AddUIRef("pauseMenu-resume", Resume );
		TextManager.AddUIRef("pauseMenu-titleScreen", titleScreenText );
		TextManager.AddUIRef("pauseMenu-options", Options );
		TextManager.AddUIRef("pauseMenu-quit", Quit );
		pauseMenuOptions.Add( Resume );
		pauseMenuOptions.Add( titleScreenText );
		pauseMenuOptions.Add( Options );
		pauseMenuOptions.Add( Quit );
		optionsMenu = GameController.optionsMenu;
		
		refsFound = true;
	}
#endregion

#region Methods
	public void TogglePause()
	{
		if( refsFound == false )
		{
			GetOptionRefs();
		}
		
		// The key depends on Globals.IsMuseum, so the same text object is registered under either
		// the title-screen key or the skip key on every toggle.
		TextManager.AddUIRef( Globals.IsMuseum == false ? "pauseMenu-titleScreen" : "pauseMenu-skip", titleScreenText );
		paused = !paused;
		confirmationRequested = false;
		confirmationStatus = false;
		GameUI.P1Hud.disableEquipMenu = paused;
		GameUI.P2Hud.disableEquipMenu = paused;
		SoundManager.BGMPaused = paused;

		if( paused == true )
		{
			hasFocus = true;
			GameController.cameraController.blur.enabled = true;

			foreach( Text option in pauseMenuOptions )
			{
				option.color = Globals.uiNotSelectedColor;
			}
			// Must equal the number of entries added in GetOptionRefs, since navigation wraps on
			// this count.
			optionsCount = 4;
			previousIndex = 0;
			currentIndex = 0;
			optionClicked = false;
			// Marking input as already received means a direction pressed on the opening frame
			// does not move the highlight.
			inputReceived = true;
			SelectOption( currentIndex );
			TimeScaleController.Pause(true);

			int i = -1;
			foreach( Player player in GameController.playerScripts )
			{
				i++;
				if( player == null )
				{
					continue;
				}
				player.enabled = false;
			}
		}
		else
		{
			TimeScaleController.Pause(false);
			int i = -1;
			foreach( Player player in GameController.playerScripts )
			{
				i++;
				if( player == null )
				{
					continue;
				}
				player.enabled = true;
			}
			GameController.cameraController.blur.enabled = false;
		}
	}

	void OnDisable()
	{
		if( optionsMenu != null )
		{
			optionsMenu.releaseControlToParent = true;
			optionsMenu.gameObject.SetActive(false);
		}
		
		ConfirmHandlerUI.ForceQuitConfirmation();
	}

	void Update()
	{
		if( paused == false )
		{
			return;
		}

		// While a confirmation is in progress, the frame ends here and no menu input is read.
		if( !HandleConfirmationProgress() )
		{
			return;
		}

		HandleConfirmInput();
		if( optionClicked )
		{
			switch( currentIndex )
			{
			case 0:
				TogglePause();
				gameObject.SetActive(false);
				break;
			case 1:
				// The first click opens a confirmation and returns. After a yes,
				// HandleConfirmationProgress sets optionClicked again, so the next pass gets true
				// and proceeds.
				if( !HandleConfirmationRequest() ) return;
				TogglePause();
				gameObject.SetActive(false);
				if( Globals.IsTutorial ) {
					GameController.LoadLevel("PlayerRoom");
				}
				else {
					GameController.LoadLevel("TitleScreen");
				}
				break;
			case 2:
				// There are three states: open the options menu; once it releases control, close
				// it and regain focus; otherwise keep waiting with optionClicked still set.
				if( !optionsMenu.gameObject.activeSelf )
				{
					optionsMenu.gameObject.SetActive( true );
					optionsMenu.releaseControlToParent = false;
					hasFocus = false;
					SoundManager.PlayConfirmAudio();
				}
				else if( optionsMenu.releaseControlToParent )
				{
					SoundManager.BGMPaused = true;
					optionClicked = false;
					optionsMenu.gameObject.SetActive(false);
					hasFocus = true;
					if( GameController.resetGameDataQueued )
					{
						TogglePause();
						gameObject.SetActive(false);
						GameController.LoadLevel( "InitialLoad" );
					}
				}
				else
				{
					return;
				}
				break;
			case 3:
				if( !HandleConfirmationRequest() ) return;
				GameController.Quit();
				break;
			default:
				break;
			}
		}
		HandleNavigation();
	}
#endregion

#region Resume Methods
	void HandleConfirmInput()
	{
		if( hasFocus == false )
		{
			return;
		}
		foreach( Player player in GameController.playerScripts )
		{
			if( player == null || player.inputDevice == null )
			{
				continue;
			}
			if( player.inputDevice.GetButtonDown( "Confirm" ) == true )
			{
				optionClicked = true;
			}
		}
	}

	void HandleNavigation()
	{
		if( hasFocus == false )
		{
			return;
		}
		// Down maps to +1 and Up to -1, read from InControl's active device rather than from each
		// player's device.
		inputVal = InputManager.ActiveDevice.Direction.Down.WasPressed ? 1 : ( InputManager.ActiveDevice.Direction.Up.WasPressed ? -1 : 0 );
		if( inputVal == 0 )
		{
			inputReceived = false;
		}
		else
		{
			if( inputReceived == false )
			{
				inputReceived = true;
				previousIndex = currentIndex;
				currentIndex += inputVal;
				// The index wraps with optionsCount 4: Up from 0 goes to 3, and Down from 3 goes
				// to 0.
				if( currentIndex < 0 )
				{
					currentIndex = optionsCount - 1;
				}
				else if( currentIndex >= optionsCount )
				{
					currentIndex = 0;
				}
				SelectOption( currentIndex );
			}
		}
	}

	public void SelectOption( int index )
	{
		if( hasFocus == false )
		{
			return;
		}
		// The previous entry is greyed before the indices change, so only the new entry is left
		// highlighted.
		pauseMenuOptions[previousIndex].color = Globals.uiNotSelectedColor;
		previousIndex = index;
		currentIndex = index;
		pauseMenuOptions[index].color = Globals.uiSelectedColor;
		SoundManager.PlayAudio("MenuMove", 1f, true, -1f, -1f);
	}

	public void OptionWasClicked()
	{
		if( hasFocus == false )
		{
			return;
		}
		optionClicked = true;
	}
#endregion

#region Confirmation Methods
	bool HandleConfirmationRequest()
	{
		if( confirmationStatus == true )
		{
			return true;
		}
		
		ConfirmHandlerUI.RequestConfirmation();
		confirmationRequested = true;
		optionClicked = false;
		hasFocus = false;
		return false;
	}
	
	bool HandleConfirmationProgress()
	{
		if( confirmationRequested == true )
		{
			if( ConfirmHandlerUI.RequestInProgress == true )
			{
				confirmationStatus = ConfirmHandlerUI.RequestConfirmation();
				return false;
			}
			else
			{
				confirmationRequested = false;
				// A yes sets optionClicked again, so the same case reruns and passes
				// HandleConfirmationRequest. A cancel leaves optionClicked false.
				optionClicked = confirmationStatus;
				hasFocus = true;
			}
		}
		return true;
	}
#endregion
}
