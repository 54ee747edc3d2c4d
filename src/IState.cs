/// <summary>
/// A state an FSM holds and runs: a name to find it by and the hooks the FSM calls.
/// </summary>
public interface IState
{
	string name { get; }

	void OnEnter();

	void OnExit();

	void Update();

	void FixedUpdate();

	void LateUpdate();
}
