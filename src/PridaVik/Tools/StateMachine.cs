using System;
using System.Collections.Generic;

namespace PridaVik.Tools
{
    /// <summary>
    /// Runs one state of its owner at a time. Every state is set up once when the machine is made.
    /// </summary>
    public class StateMachine<TOwner>
    {
        private readonly List<IState<TOwner>> _states;

        public IState<TOwner> CurrentState { get; private set; }

        public StateMachine(TOwner owner, IEnumerable<IState<TOwner>> states)
        {
            _states = new List<IState<TOwner>>(states);
            foreach (var state in _states)
            {
                state.Owner = owner;
                state.StateMachine = this;
                state.OnSetup();
            }
        }

        /// <summary>
        /// Leaves the current state and enters the machine's state of the given type.
        /// </summary>
        public void Switch(Type stateType)
        {
            CurrentState?.OnExit();
            CurrentState = _states.Find(state => state.GetType() == stateType);
            CurrentState.OnEnter();
        }
    }
}
