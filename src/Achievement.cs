/// <summary>
/// The platform achievements; GOGManager.achievementIDs maps each to its platform id.
/// </summary>
public enum Achievement
{
	CompleteTutorial,
	DefeatIceBoss,
	DefeatEarthBoss,
	DefeatFireBoss,
	DefeatFinalBoss,
	DefeatPinata,
	UnlockHalfArcana,
	UnlockHalfRelics,
	UnlockAllArcana,
	UnlockAllRelics,
	UnlockAllOutfits,
	StartCoopRun,
	HitSpellCombo,
	DestroyPaintings,
	PerfectBoss,
	SpeedRun,
	MaxGems,
	HoldFourCursed,
	UnlockThreeChaos
}
