/*
 * Holds serializable dialog scripts: each entry is an ID with an ordered list of messages and a
 * read cursor. Initialize copies speaker and option settings forward from earlier messages, and
 * the getters advance or set the cursor only within the array's bounds.
 */
using UnityEngine;

using System.Xml.Serialization;

[System.Serializable]
public class DialogEntries {
	public DialogEntry[] entries;
}

[System.Serializable]
public class DialogEntry {
	public string ID;
	public DialogMessage[] messages;
	int currentIndex;
	
	/// <summary>
	/// When messages is already set and the start index is out of range, the cursor becomes -1.
	/// </summary>
	public DialogEntry (int startingIndex = 0) {
		currentIndex = startingIndex;
		if (messages != null && !IsValidIndex (startingIndex, true))
			currentIndex = -1;
	}
	
	/// <summary>
	/// Message 0 changes -1 options to 0; each later message takes its side activity from message 0
	/// and copies missing options or speakers from the one before it.
	/// </summary>
	public void Initialize() { 
		for (int i = 0; i < messages.Length; i++) {
			if (i == 0) { 
				if (messages[i].showOptions == -1) messages[i].showOptions = 0;
			}
			else { 
				messages[i].leftActive = messages[0].leftActive;
				messages[i].rightActive = messages[0].rightActive;
				
				if (messages[i].showOptions == -1) messages[i].showOptions = messages[i-1].showOptions;
				if (messages[i].leftSpeakerID == null) messages[i].leftSpeakerID = messages[i-1].leftSpeakerID; 
				if (messages[i].rightSpeakerID == null) messages[i].rightSpeakerID = messages[i-1].rightSpeakerID; 
			} 
		}
	}
	
	public int CurrentIndex { 
		get { return currentIndex; }
		set { if (IsValidIndex(value)) currentIndex = value; }
	} 
	
	/// <summary>
	/// True once GetMessage has returned the final message and moved the cursor past the end.
	/// </summary>
	public bool ScriptEnd { get { return currentIndex >= messages.Length; } }
	
	public DialogMessage GetMessageAtIndex(int requestedIndex, bool setIndex = false) {
		if (IsValidIndex(requestedIndex, setIndex)) { 
			return messages[requestedIndex]; 
		}
		return null;
	}
	
	public DialogMessage GetMessage() {
		// Returns the message under the cursor and then advances it; null once the cursor leaves
		// the array.
		if (IsValidIndex(currentIndex)) { 
			currentIndex++;
			return messages[currentIndex-1]; 
		}
		return null;
	}
	
	public void Reset() {
		ResetToIndex(0);
	}
	
	public bool ResetToIndex(int givenIndex) {
		return IsValidIndex(givenIndex, true);
	}
	
	/// <summary>
	/// Valid means 0 up to Length minus 1; the cursor moves only when the flag is set and the index
	/// is valid.
	/// </summary>
	bool IsValidIndex(int givenIndex, bool setIndexIfValid = false) { 
		if (givenIndex >= 0 && givenIndex < messages.Length) { 
			if (setIndexIfValid) currentIndex = givenIndex;
			return true; 
		}
		return false;
	} 
} 
