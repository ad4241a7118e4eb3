/*
 * Spins a transform, or this object if none is set, around the z axis at a speed fixed for each
 * instance.
 */
using UnityEngine;

namespace Game
{
    public class RotateObject : MonoBehaviour
    {
        [SerializeField] Transform _transformToRotate;
        [SerializeField] float _rotationSpeedMultiplier;
        [SerializeField] Vector2 _randomMultiplierRange = new Vector2(0, 0.25f);
        float _randomMultiplier;

        private void Start()
        {
            if (_transformToRotate == null)
            {
                _transformToRotate = transform;
            }

            // A per-instance extra, from 0 to 0.25 by default, keeps copies from turning in step.
            // Update multiplies the total by 100 to get degrees per second.
            _randomMultiplier = Random.Range(_randomMultiplierRange.x, _randomMultiplierRange.y);
        }

        // Update is called once per frame
        void Update()
        {
            _transformToRotate.Rotate(-Vector3.back * (_rotationSpeedMultiplier + _randomMultiplier) * Time.deltaTime * 100);
        }
    }
}
