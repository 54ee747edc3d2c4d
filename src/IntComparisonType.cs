/// <summary>
/// How a value is compared with a threshold (value op threshold).
/// </summary>
public enum IntComparisonType
{
	Equals,
	NotEquals,
	LessThan,
	LessThanEquals,
	GreaterThan,
	GreaterThanEquals
}
