/// <summary>
/// Gold coin sizes: Bronze is worth 1, Silver 5 and Gold 10 (Gold.SetValue).
/// </summary>
public enum CoinType
{
	Bronze,
	Silver,
	Gold
}
