using System.Collections.Generic;

/// <summary>
/// The record of the current run: which special rooms were found, each player's start and end
/// loadout, and who won the last post-boss duel.
/// </summary>
public static class RunData
{
	public static bool reqSkillStoreFound;
	public static bool reqItemStoreFound;
	public static bool miscCursedStoreFound;
	public static bool miscNurseRoomFound;
	public static bool miscSlotsRoomFound;
	public static bool miscCollectorRoomFound;
	public static bool miscTailorRoomFound;
	public static bool miscPinataRoomFound;

	/// <summary>
	/// Keyed by playerID.
	/// </summary>
	public static Dictionary<int, PlayerRunData> prdDict = new Dictionary<int, PlayerRunData>();

	static int pvpWinnerID = -1;

	/// <summary>
	/// Called on every level of a run; a player is recorded the first time, so the start loadout
	/// is the one taken into the first level.
	/// </summary>
	public static void InitRun()
	{
		foreach (Player player in GameController.activePlayers)
		{
			if (player != null && !prdDict.ContainsKey(player.playerID))
				prdDict[player.playerID] = new PlayerRunData(player);
		}
	}

	public static void EndRun()
	{
		InitRun();
		foreach (Player player in GameController.activePlayers)
		{
			if (player != null)
				prdDict[player.playerID].SetEndData(player);
		}
	}

	public static void Reset()
	{
		reqSkillStoreFound = false;
		reqItemStoreFound = false;
		miscCursedStoreFound = false;
		miscNurseRoomFound = false;
		miscSlotsRoomFound = false;
		miscCollectorRoomFound = false;
		miscTailorRoomFound = false;
		miscPinataRoomFound = false;
		prdDict.Clear();
		pvpWinnerID = -1;
	}

	public static void SetPvpWinner(int playerID)
	{
		pvpWinnerID = playerID;
	}

	/// <summary>
	/// The last duel winner's data; without a duel, the lowest player ID's. Null when nothing was
	/// recorded.
	/// </summary>
	public static PlayerRunData GetWinnerData()
	{
		if (prdDict.ContainsKey(pvpWinnerID))
			return prdDict[pvpWinnerID];

		PlayerRunData winner = null;
		foreach (PlayerRunData data in prdDict.Values)
		{
			if (winner == null || data.playerID < winner.playerID)
				winner = data;
		}
		return winner;
	}

	/// <summary>
	/// The data of a player other than the given one, or null in a solo run.
	/// </summary>
	public static PlayerRunData GetOtherData(int playerID)
	{
		foreach (PlayerRunData data in prdDict.Values)
		{
			if (data.playerID != playerID)
				return data;
		}
		return null;
	}
}
