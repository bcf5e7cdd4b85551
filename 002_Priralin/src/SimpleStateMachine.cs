/*
 * Runs one active state at a time, chosen from states registered with integer ids and optional
 * callbacks. Update calls the active state's update callback. While no state is active, Update
 * enters the first registered state. SetState calls the old state's end callback with the new id,
 * then the new state's start callback with the previous id, or -1 when there was none.
 */
using System.Collections.Generic;

public class SimpleStateMachine
{
	private State currentState = null;
	private List<State> allStates = new List<State>();
	
	public delegate void StateMachineStartEndMethod(int state);
	public delegate void StateMachineMethod();

    public SimpleStateMachine()
    {

    }

	public void RegisterState(StateMachineStartEndMethod onStart, StateMachineStartEndMethod onEnd, StateMachineMethod update, int stateId)
	{
		State state = new State(onStart, onEnd, update, stateId);
		allStates.Add(state);
	}
	
	public void Update()
	{
		if(currentState != null)
		{
			currentState.Update();
		}
		else
		{
			if(allStates.Count > 0)
			{
				SetState(allStates[0].GetStateId());
			}
		}
	}
	
	public State Find(int stateId)
	{
		foreach(State state in allStates)
		{
			if(state.GetStateId() == stateId)
			{
				return state;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns false and leaves the current state untouched when no state has the id. Find takes
	/// the first match, so a later duplicate id is never entered. Setting the already active id
	/// still runs its end and start callbacks.
	/// </summary>
	public bool SetState(int stateId)
	{
		State state = Find(stateId);
		if(state != null)
		{
			if(currentState != null)
			{
				currentState.OnEnd(stateId);
			}
		
			int previousStateId = currentState == null? -1 : currentState.GetStateId();
			currentState = state;
			currentState.OnStart(previousStateId);
			return true;
		}
		return false;
	}
	
	public class State
	{
		private StateMachineStartEndMethod onStart;
		private StateMachineStartEndMethod onEnd;
		private StateMachineMethod update;
		private int stateId;
		
		public State(StateMachineStartEndMethod onStart, StateMachineStartEndMethod onEnd, StateMachineMethod update, int stateId)
		{
			this.onStart = onStart;
			this.onEnd = onEnd;
			this.update = update;
			this.stateId = stateId;
		}
		
		public void Update()
		{
			if(update != null)
			{
				update();
			}
		}
		
		public void OnEnd(int nextState)
		{
			if(onEnd != null)
			{
				onEnd(nextState);
			}
		}
		
		public void OnStart(int previousState)
		{
			if(onStart != null)
			{
				onStart(previousState);
			}
		}
		
		public int GetStateId()
		{
			return stateId;
		}
	}
}
