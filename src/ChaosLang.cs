/// <summary>
/// The languages the game's texts come in. Zzyzx is a test language drawn at double size.
/// </summary>
public enum ChaosLang
{
	English,
	Japanese,
	Chinese,
	Spanish,
	Korean,
	Zzyzx
}
