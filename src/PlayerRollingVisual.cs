/*
 * Rolls the player's visual the same way enemies roll. The whole object turns to face the velocity
 * of _playerRb, an inner transform spins faster as speed rises, and an effect grows from speed 5
 * up to full scale 2 at speed 15.
 */
using DG.Tweening;
using UnityEngine;

namespace Game
{
    public class PlayerRollingVisual : MonoBehaviour
    {
        [SerializeField] Rigidbody2D _playerRb;

        [SerializeField] Transform _rollingTrans;
        [SerializeField] Transform _rollingFX;

        [SerializeField]
        float _rollingMaxVel;
        [SerializeField]
        float _rollingMaxSpeed;
        Vector3 localRot;

        // Update is called once per frame
        void Update()
        {
            Vector2 newRot = _playerRb.velocity.normalized;

            float rotMagnitude = _playerRb.velocity.magnitude;

            if(rotMagnitude > 1)
            {
                _rollingTrans.DOKill();

                float rotSpeed = Mathf.Lerp(0, _rollingMaxSpeed, Mathf.Clamp01(rotMagnitude / _rollingMaxVel));
               
                // The spin angle builds up only while speed is above 1. Once slower, the spin
                // eases back to zero over 0.2 s and the angle is reset.
                localRot.y -= rotSpeed * Time.deltaTime;

                transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, Vector2.SignedAngle(Vector2.right, newRot));
                _rollingTrans.localRotation = Quaternion.Euler(localRot.x, localRot.y, localRot.z);

                if(rotMagnitude >= 5)
                    _rollingFX.localScale = Vector3.one * Mathf.Lerp(0, 2f, Mathf.Clamp01(rotMagnitude / 15));
                else
                    _rollingFX.localScale = Vector3.zero;
            }
            else
            {
                _rollingTrans.DOLocalRotate(Vector3.zero, 0.2f);
                localRot = Vector3.zero;
            }
        }
    }
}
