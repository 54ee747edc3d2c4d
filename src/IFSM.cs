/// <summary>
/// What components see of their entity's FSM: the state names and the state changes.
/// </summary>
public interface IFSM
{
	string currentStateName { get; }

	string defaultStateName { get; }

	bool HasState(string stateName);

	void ChangeState(string targetStateName, bool allowSelfTransition = false);

	void QueueChangeState(string targetStateName, bool allowSelfTransition = false);
}
