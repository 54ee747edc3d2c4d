/*
 * Steps through the dialogs in DialogManager.dialogDict on each press of the 5 key, showing the
 * next message and logging the dialog ID with the message count; the press after a dialog's last
 * message moves on to the next dialog without showing anything.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogTester : MonoBehaviour
{
	private int dialogIndex;
	private int msgIndex;
    private List<DialogEntry> entries;

    private void Start()
    {
        entries = new List<DialogEntry>(DialogManager.dialogDict.Values);
    }

    private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			if (msgIndex < entries[dialogIndex].messages.Length)
			{
				GameUI.dialogManager.DisplayDialog(entries[dialogIndex].ID, msgIndex, string.Empty, string.Empty, string.Empty, false, true);
				msgIndex++;
				Debug.Log(entries[dialogIndex].ID + " - " + msgIndex);
			}
			else
			{
				msgIndex = 0;
				dialogIndex++;
			}
		}
	}
}
