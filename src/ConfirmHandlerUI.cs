/*
 * Shows a shared yes/no confirmation window that callers poll once per frame through
 * RequestConfirmation. The first poll opens the window with Cancel preselected, the next poll is
 * skipped so the opening press is not reused, and later polls read direction and Confirm or Cancel
 * input until an option is picked. All state is static and shared by one surviving instance kept
 * across scene loads. Hover and click events from the window's buttons feed into the same
 * selection flags.
 */
using UnityEngine;
using UnityEngine.UI;
using Chaos;

public class ConfirmHandlerUI : MonoBehaviour {
    private static ConfirmHandlerUI instance = null;
    private static GameObject confirmWindow;
    private static Text titleText;
    private static Text cancelText;
    private static Text confirmText;
    
    private static bool readyStatus, optionSelected, inputReset, confirmationStatus;
    private static bool confirmationRequested;
    
    public static bool RequestInProgress {
        get { return confirmationRequested; }
    }

    /// <summary>
    /// A second instance is destroyed, so the static texts always point at the first window.
    /// </summary>
    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        confirmWindow = transform.Find("ConfirmWindow").gameObject;
        titleText = confirmWindow.transform.Find("Title/Text").GetComponent<Text>();
        cancelText = confirmWindow.transform.Find("Options/Cancel/Text").GetComponent<Text>();
        confirmText = confirmWindow.transform.Find("Options/Confirm/Text").GetComponent<Text>();
        
        TextManager.AddUIRef("confirmWindow-title", titleText, true);
        TextManager.AddUIRef("confirmWindow-cancel", cancelText, true);
        TextManager.AddUIRef("confirmWindow-confirm", confirmText, true);

        readyStatus = false;
        
        cancelText.color = Globals.uiSelectedColor;
        confirmText.color = Globals.uiNotSelectedColor;

        confirmWindow.SetActive(false);
    }

    /// <summary>
    /// Setting readyStatus first makes SetReadyStatus see a change, so the window is hidden and the
    /// flags reset even if it was already closed.
    /// </summary>
    public static void ForceQuitConfirmation() {
        readyStatus = true;
        SetReadyStatus(false);
    }

    /// <summary>
    /// Returns true only when Confirm is chosen; Cancel returns false just like a pending request,
    /// so callers can tell them apart through RequestInProgress. Counts outside 0 to 3 keep the
    /// previous title.
    /// </summary>
    public static bool RequestConfirmation(int confirmCount = 0) {
        // false means still processing, true means response given.
        if (!readyStatus) {
            switch(confirmCount){
                case 0:
                    titleText.text = TextManager.GetUIText("confirmWindow-title");
                    break;
                case 1:
                    titleText.text = TextManager.GetUIText("confirmWindow-titleSecond");
                    break;
                case 2:
                    titleText.text = TextManager.GetUIText("confirmWindow-titleThird");
                    break;
                case 3:
                    titleText.text = TextManager.GetUIText("confirmWindow-titleRestart");
                    break;
            }
            
            // Each new request starts with Cancel highlighted.
            SetConfirmStatus(false);
            SetReadyStatus(true);
            SoundManager.PlayConfirmAudio();
            
            return false;

        }
        else {
            // Skips the first poll after opening.
            if(!inputReset) {
                inputReset = true;
                return false;
            }
            
            HandleSelection();

            if (optionSelected) {
                SetReadyStatus(false);
                if(confirmationStatus) {
                    SoundManager.PlayConfirmAudio();
                }
                return confirmationStatus;
            }
            return false;
        }

    }

    /// <summary>
    /// Acts only on a change; opening clears optionSelected and inputReset, closing sets both.
    /// </summary>
    private static void SetReadyStatus(bool givenStatus) {
        if(readyStatus != givenStatus) {
            readyStatus = givenStatus;
            if (confirmWindow != null) {
                confirmWindow.SetActive(readyStatus);
            }
            confirmationRequested = readyStatus;
            optionSelected = !readyStatus;
            inputReset = !readyStatus;
        }        
    }

    private static void HandleSelection() {
        // Down highlights Confirm and Up highlights Cancel.
        if(InControl.InputManager.ActiveDevice.Direction.Down.WasPressed) {
            SetConfirmStatus(true);
        }
        else if(InControl.InputManager.ActiveDevice.Direction.Up.WasPressed) {
            SetConfirmStatus(false);
        }
        
        if(InputController.GetAnyDeviceButtonDown("Confirm") != null) {
            ConfirmSelected();
        }
        else if(InputController.GetAnyDeviceButtonUp("Cancel") != null) {
            CancelSelected();
        }
    }

    private static void SetConfirmStatus(bool givenStatus) {
        confirmationStatus = givenStatus;
        SetColors(confirmationStatus);
    }

    private static void SetColors(bool givenStatus) {
        if (givenStatus) {
            cancelText.color = Globals.uiNotSelectedColor;
            confirmText.color = Globals.uiSelectedColor;
        } else {
            cancelText.color = Globals.uiSelectedColor;
            confirmText.color = Globals.uiNotSelectedColor;
        }
    }

    private static void ConfirmSelected() {
        optionSelected = true;
    }

    /// <summary>
    /// Cancel closes the request with a false result whatever was highlighted.
    /// </summary>
    private static void CancelSelected() {
        optionSelected = true;
        SetConfirmStatus(false);
    }

    public void OptionClicked() {
        ConfirmSelected();
    }

    /// <summary>
    /// Hovering sets the highlighted option: true for Confirm, false for Cancel.
    /// </summary>
    public void OptionHovered(bool givenStatus) {
        SetConfirmStatus(givenStatus);
    }
}
