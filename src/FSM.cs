/*
 * Runs a finite-state machine over named IState objects. A transition calls OnExit on the current
 * state, moves it into previousState and calls OnEnter on the target. ChangeState switches at
 * once, while QueueChangeState records one pending name for AnyStateUpdate to apply later, and a
 * newer queue call overwrites an older one. An empty queuedState means nothing is pending.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



public class FSM : IFSM
{

	public IState currentState;

	public IState previousState;

	public IState nextState;

	/// <summary>
	/// States are keyed by their name property as it was when they were added.
	/// </summary>
	private Dictionary<string, IState> states;

	public string queuedState;

	public bool queuedAllowSelfTransition;

	public FSM()
	{
		states = new Dictionary<string, IState>();

		queuedState = string.Empty;
		queuedAllowSelfTransition = false;
	}


    public string currentStateName
    {
        get
        {
            return currentState == null ? string.Empty : currentState.name;
        }
    }

    public string previousStateName
    {
        get
        {
            return (previousState == null) ? string.Empty : previousState.name;
        }
    }

    public string nextStateName
    {
        get
        {
            return nextState == null ? string.Empty : nextState.name;
        }
    }

    public string defaultStateName
    {
        get;
        set;
    }



    /// <summary>
    /// Returns true only when a queued change was applied. The queue is cleared after ChangeState
    /// returns, so a change queued from OnExit or OnEnter during this call is dropped.
    /// </summary>
    public bool AnyStateUpdate()
    {
        if( queuedState != string.Empty )
        {
            ChangeState(queuedState, queuedAllowSelfTransition);

            queuedState = string.Empty;
            queuedAllowSelfTransition = false;

            return true;
        }
        else
        {
            return false;
        }
    }

	public bool HasState( string stateName )
    {
        return states.ContainsKey( stateName );
    }

    public IState GetState( string stateName )
    {
        return HasState(stateName) ? states[stateName] : null;
    }

    public void QueueChangeState( string targetStateName, bool allowSelfTransition = false )
    {
        queuedState = targetStateName;
        queuedAllowSelfTransition = allowSelfTransition;
    }

    public void ChangeState(string targetStateName, bool allowSelfTransition = false)
	{        
        // Re-entering the current state is ignored unless allowSelfTransition is set. Names
        // containing "Hurt" or "Frozen" always re-enter and run OnEnter again.
        if (currentState != null && currentState.name == targetStateName && !allowSelfTransition && 
            !targetStateName.Contains("Hurt") && !targetStateName.Contains("Frozen"))
            return;

        if ( !states.ContainsKey(targetStateName))
        {
            Debug.Log(targetStateName + " not found!");
        }

		nextState = states[targetStateName];


		if (currentState != null)
		{
			currentState.OnExit();
		}

		// nextState holds the target only while the switch runs.
		previousState = currentState;
		currentState = nextState;
		nextState = null;

		currentState.OnEnter();
	}

    public void ReplaceState(IState newState)
    {
        if (!states.ContainsKey(newState.name))
            throw new Exception("Attempt to replace state that is not alreadypresent in the FSM: " + newState.name);
        states[newState.name] = newState;
    }

	public void AddState(IState newState)
    {
        // Dictionary.Add throws on a duplicate name, so use ReplaceState to swap an existing
        // entry.
        states.Add(newState.name, newState);
    }

    public void PrintAllStates()
    {
        foreach (KeyValuePair<string, IState> state in states)
        {
            Debug.Log("** FSM.STATE: [" + state.Key + "] ** STATE.TYPE: [" + state.Value.GetType() + "] **");
        }
    }
}
