using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace PridaVik.Tools
{
    /// <summary>
    /// Lifecycle contract for one state of a StateMachine. Owner is the object the states act on.
    /// </summary>
    public interface IState<TOwner>
    {
        /// <summary>
        /// Gets or sets the object this state is operating on.
        /// </summary>
        TOwner Owner { get; set; }

        /// <summary>
        /// The StateMachine this state is part of. Required to be able to transition to another state.
        /// </summary>
        StateMachine<TOwner> StateMachine { get; set; }

        /// <summary>
        /// Is called once when the state machine is created. Use it for setup operations, e.g. to set the
        /// references your state is going to use.
        /// </summary>
        void OnSetup();

        /// <summary>
        /// Is called when the state is removed from the state machine. This might not lead to a deletion of the
        /// state object itself when it uses pooling. Use it for clean up you would want to do after finishing
        /// interacting with this state.
        /// </summary>
        void OnCleanup();

        /// <summary>
        /// Is called when the state machine switches to this state. Use it to clean up possibly used values from
        /// previous states, to start timers, play sounds etc.
        /// </summary>
        void OnEnter();

        /// <summary>
        /// Is called every Update() cycle while this state is active. Use it for the same operations as
        /// Unity's Update(). This method is the main part of your state where most of the logic should happen.
        /// </summary>
        void OnUpdate();

        /// <summary>
        /// Is called every FixedUpdate() cycle while this state is active. Use it for the same operations as
        /// Unity's FixedUpdate().
        /// </summary>
        void OnFixedUpdate();

        /// <summary>
        /// Is called every LateUpdate() cycle while this state is active. Use it for the same operations as
        /// Unity's LateUpdate().
        /// </summary>
        void OnLateUpdate();

        /// <summary>
        /// Is called during OnGUI() while this state is active. Use it to draw selectable parts, e.g. Buttons.
        /// </summary>
        void OnGUIUpdate();

        /// <summary>
        /// Is called when the state machine leaves this state, e.g. because of a transition to another state.
        /// You might want to start timers, play sounds or play animations, etc.
        /// </summary>
        void OnExit();
    }    
}
