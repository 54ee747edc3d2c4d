/*
 * Base for FSM states. It stores the state name, the owning FSM and the entity of type T it acts
 * on, with empty virtual hooks for subclasses to override.
 */
using UnityEngine;



public class State<T> : IState
{

	public FSM fsm;

	public T parent;

	public State(string newStateName, FSM parentFSM, T parentEntity)
	{
		name = newStateName;
		fsm = parentFSM;
		parent = parentEntity;
	}


    public string name
    {
        get;
        set;
    }

	public virtual void OnEnter() { }

	public virtual void OnExit() { }

    public virtual void Update() { }

    public virtual void FixedUpdate() { }

    public virtual void LateUpdate() { }

}
