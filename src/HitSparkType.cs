/// <summary>
/// Spark size; the value is the row of the spark texture sheet (Health casts 0/1/2 by damage).
/// </summary>
public enum HitSparkType
{
	Small,
	Medium,
	Large
}
