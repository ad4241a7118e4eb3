using UnityEngine;

namespace PridaVik.Tools
{
    /// <summary>
    /// A state that lives on a GameObject. Unity's update calls reach it only while it is its
    /// machine's current state.
    /// </summary>
    public abstract class StateMonoBehaviour<TOwner> : MonoBehaviour, IState<TOwner>
    {
        public TOwner Owner { get; set; }
        public StateMachine<TOwner> StateMachine { get; set; }

        private bool IsCurrent => StateMachine != null && StateMachine.CurrentState == (IState<TOwner>)this;

        public virtual void OnSetup() { }
        public virtual void OnCleanup() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnFixedUpdate() { }
        public virtual void OnLateUpdate() { }
        public virtual void OnGUIUpdate() { }
        public virtual void OnExit() { }

        private void Update() { if (IsCurrent) OnUpdate(); }
        private void FixedUpdate() { if (IsCurrent) OnFixedUpdate(); }
        private void LateUpdate() { if (IsCurrent) OnLateUpdate(); }
        private void OnGUI() { if (IsCurrent) OnGUIUpdate(); }
    }
}
