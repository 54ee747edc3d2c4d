/// <summary>
/// Mutable pair holding two values of independent types.
/// </summary>
public class Tuple<T1, T2>
{
  public Tuple(T1 first, T2 second)
  {
    this.First = first;
    this.Second = second;
  }

  public T1 First { get; set; }
  public T2 Second { get; set; }
}
