/// <summary>
/// The kinds of run moments MomentsManager captures for the death summary slideshow.
/// </summary>
public enum MomentType
{
	Default,
	Store,
	Enemy,
	Death,
	Damage,
	Overdrive
}
