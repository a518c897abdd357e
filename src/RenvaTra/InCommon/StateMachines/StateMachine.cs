namespace RenvaTra.InCommon.StateMachines
{
	public interface IState
	{
		StateMachine stateMachine { get; set; }

		void Begin();

		void Update();

		void End();
	}

	public class StateMachine
	{
		public IState currentState { get; private set; }

		/// <summary>
		/// The new state is verified before the current one ends. It is current, and knows its
		/// machine, before it begins, so Begin may change the state again.
		/// </summary>
		public void ChangeState(IState state)
		{
			state = VerifyState(state);

			if (currentState != null)
			{
				currentState.End();
			}

			currentState = state;
			state.stateMachine = this;
			state.Begin();
		}

		public void Update()
		{
			if (currentState != null)
			{
				currentState.Update();
			}
		}

		protected virtual IState VerifyState(IState state)
		{
			return state;
		}
	}
}
