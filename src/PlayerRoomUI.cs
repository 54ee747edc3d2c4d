/*
 * Builds one screen holding a spell book, wardrobe and relic chest panel for each player, and
 * routes open and query calls to the panel indexed by the player's playerID. CurrentUI returns the
 * live instance or instantiates the prefab, and Initialize registers each new object as currentUI.
 * The open methods switch the player's state machine to Paused before activating the panel. The
 * bool properties scan every panel for an active one.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerRoomUI : MonoBehaviour 
{
	#region Fields
	GameObject[] spellBookObjs = null;
	SpellBookUI[] spellBooks = null;
	GameObject[] wardrobeObjs = null;
	WardrobeUI[] wardrobes = null;
	GameObject[] relicChestObjs = null;
	RelicChestUI[] relicChests = null;
	int playerCount = 2;
	/// <summary>
	/// Set in Initialize during Awake, so the most recently created PlayerRoomUI becomes current.
	/// </summary>
	static PlayerRoomUI currentUI;
	#endregion
	
	#region Properties
	public static bool CurrentUIExists
	{
		get
		{
			// Reports whether an instance exists without creating one, unlike CurrentUI.
			return currentUI!=null;
		}
	}
	
	public static PlayerRoomUI CurrentUI
	{
		get
		{
			PlayerRoomUI result;
			// Creates the UI from the bundled prefab when no live instance is held; otherwise it
			// returns the cached one.
			if( currentUI == null || currentUI.gameObject == null )
			{
				result = Instantiate( ChaosBundle.Get("Assets/Prefabs/UI/PlayerRoomUI.prefab") ).GetComponent<PlayerRoomUI>();
				currentUI = result;
			}
			else
			{
				result = currentUI;
			}
			return result;
		}
	}
	#endregion
	
	#region MonoBehaviour Methods
	void Awake()
	{
		Initialize();
	}

	void Initialize()
	{
		currentUI = this;
		// Arrays are sized by playerCount (2) and indexed by Player.playerID, so only IDs 0 and 1
		// map to a panel.
		spellBookObjs = new GameObject[playerCount];
		spellBooks = new SpellBookUI[playerCount];
		wardrobeObjs = new GameObject[playerCount];
		wardrobes = new WardrobeUI[playerCount];
		relicChestObjs = new GameObject[playerCount];
		relicChests = new RelicChestUI[playerCount];

		for( int i = 0; i < playerCount; ++i )
		{
			// Each panel is parented under this object, so its anchors below are relative to this
			// UI's rect.
			spellBookObjs[i] = Instantiate( SpellBookUI.Prefab, transform );
			RectTransform SBParent = spellBookObjs[i].transform as RectTransform;
			wardrobeObjs[i] = Instantiate( WardrobeUI.Prefab, transform );
			RectTransform WRParent = wardrobeObjs[i].transform as RectTransform;
			relicChestObjs[i] = Instantiate( RelicChestUI.Prefab, transform );
			RectTransform RCParent = relicChestObjs[i].transform as RectTransform;

			// set the appropriate alignment
			if( i == 0 )
			{
				// player 1
				SBParent.anchorMin = Vector2.zero;
				// Player 0's panels stretch over the left half (anchors x 0 to 0.5), and player
				// 1's panels over the right half (0.5 to 1).
				SBParent.anchorMax = new Vector2(0.5f,1f);
				WRParent.anchorMin = Vector2.zero;
				WRParent.anchorMax = new Vector2(0.5f,1f);
				RCParent.anchorMin = Vector2.zero;
				RCParent.anchorMax = new Vector2(0.5f,1f);
			}
			else
			{
				// player 2
				SBParent.anchorMin = new Vector2(0.5f, 0f);
				SBParent.anchorMax = Vector2.one;
				WRParent.anchorMin = new Vector2(0.5f, 0f);
				WRParent.anchorMax = Vector2.one;
				RCParent.anchorMin = new Vector2(0.5f, 0f);
				RCParent.anchorMax = Vector2.one;
			}
			// Zero offsets make each panel fill its anchor rectangle exactly, and scale is reset
			// to 1 after parenting.
			SBParent.offsetMin = Vector2.zero;
			SBParent.offsetMax = Vector2.zero;
			SBParent.localScale = Vector3.one;

			WRParent.offsetMin = Vector2.zero;
			WRParent.offsetMax = Vector2.zero;
			WRParent.localScale = Vector3.one;

			RCParent.offsetMin = Vector2.zero;
			RCParent.offsetMax = Vector2.zero;
			RCParent.localScale = Vector3.one;

			spellBooks[i] = spellBookObjs[i].GetComponent<SpellBookUI>();
			wardrobes[i] = wardrobeObjs[i].GetComponent<WardrobeUI>();
			relicChests[i] = relicChestObjs[i].GetComponent<RelicChestUI>();
		}
	}
	#endregion
	
	#region Methods
	public void OpenSpellBook( Player givenPlayer, Vector2 givenPosition )
	{
		if( givenPlayer == null )
		{
			return;
		}
		// The player is paused before its own panel is activated at the given position.
		givenPlayer.fsm.ChangeState( "Paused", false );
		spellBooks[givenPlayer.playerID].Activate( givenPlayer, givenPosition );
	}

	public void OpenWardrobe( Player givenPlayer, Vector2 givenPosition )
	{
		if( givenPlayer == null )
		{
			return;
		}
		givenPlayer.fsm.ChangeState( "Paused", false );
		wardrobes[givenPlayer.playerID].Activate( givenPlayer, givenPosition );
	}

	public void OpenRelicChest( Player givenPlayer, Vector2 givenPosition )
	{
		if( givenPlayer == null )
		{
			return;
		}
		givenPlayer.fsm.ChangeState( "Paused", false );
		relicChests[givenPlayer.playerID].Activate( givenPlayer, givenPosition );
	}

	/// <summary>
	/// True as soon as any of the six panels (three per player) is active.
	/// </summary>
	public bool AnyUIOpen
	{
		get
		{
			for( int i = 0; i < playerCount; ++i )
			{
				if( spellBooks[i].isActive == true )
				{
					return true;
				}
				if( wardrobes[i].isActive == true )
				{
					return true;
				}
				if( relicChests[i].isActive == true )
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool SpellBookIsOpen
	{
		get
		{
			for( int i = 0; i < playerCount; ++i )
			{
				if( spellBooks[i].isActive == true )
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool WardrobeIsOpen
	{
		get
		{
			for( int i = 0; i < playerCount; ++i )
			{
				if( wardrobes[i].isActive == true )
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool RelicChestIsOpen
	{
		get
		{
			for( int i = 0; i < playerCount; ++i )
			{
				if( relicChests[i].isActive == true )
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool IsUsingSpellBook( Player p )
	{
		// Unlike the open methods, p is not null-checked here, and its playerID must be 0 or 1.
		return spellBooks[p.playerID].isActive == true;
	}

	public bool IsUsingWardrobe( Player p )
	{
		return wardrobes[p.playerID].isActive == true;
	}

	public bool IsUsingRelicChest( Player p )
	{
		return relicChests[p.playerID].isActive == true;
	}

	public bool SpellBookElementChosen
	{
		get
		{
			for( int i = 0; i < playerCount; ++i )
			{
				// True when a spell book is open with focus on something other than the player.
				if( spellBooks[i].isActive == true && spellBooks[i].currentFocus != SpellBookUI.SBFocus.Player )
				{
					return true;
				}
			}
			return false;
		}
	}
	#endregion
}
