/// <summary>
/// What ChaosStopwatch.CheckInterval reports for an entry: a charge was ready and taken, the
/// intervals are still running, or the entry is done.
/// </summary>
public enum StopwatchState
{
	Ready,
	Running,
	Done
}
