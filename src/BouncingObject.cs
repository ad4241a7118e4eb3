using UnityEngine;

namespace Game
{
    public class BouncingObject : MonoBehaviour
    {
        [HideInInspector]
        public bool Active = true;
        [SerializeField]
        private float _drag;

        private Rigidbody2D _rigidbody;
        private void Start()
        {
            Active = true;
            _rigidbody = GetComponent<Rigidbody2D>();
        }

        private void Update()
        {
            if (!Active)
            {
                return;
            }

            var velocity = _rigidbody.velocity;

            // _drag is the speed lost per second of scaled time. Clamping at zero stops the object
            // rather than reversing it.
            var currentSpeed = Mathf.Max(0, velocity.magnitude - _drag * Time.deltaTime);

            // A zero velocity normalizes to zero, so a stopped object stays still.
            var normalizedVelocity = velocity.normalized;

            _rigidbody.velocity = normalizedVelocity * currentSpeed;
        }
    }
}
