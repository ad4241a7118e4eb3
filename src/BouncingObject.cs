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

            // Clamping at zero stops the object rather than reversing it: speed 3 with drag 5
            // gives 0.
            var currentSpeed = Mathf.Max(0, velocity.magnitude - _drag);

            // A zero velocity normalizes to zero, so a stopped object stays still.
            var normalizedVelocity = velocity.normalized;

            _rigidbody.velocity = normalizedVelocity * currentSpeed;
        }
    }
}
