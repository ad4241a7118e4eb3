/*
 * Moves an iris child toward the player by an offset that grows with the player's distance. A hit
 * resets and punches the eye's scale, plays the eyelid trigger and fires an event. ScaleDown
 * shrinks the eye away and turns off its collider for a given time, then restores both.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace Game
{
    public class FaceEyes_Lookat : MonoBehaviour
    {
        [SerializeField] private Transform _playerTrans;
        [SerializeField] private Transform _irisTrans;
        [SerializeField] private float _irisMaxDistance;
        [SerializeField] private float _playerMaxDistance;

        [SerializeField] private Animator _animator;

        [SerializeField] private UnityEvent _hitEvent;
        
        private Vector3 _scale;

        private void Start()
        {
            _scale = transform.localScale;
            // Replaces any reference set in the Inspector with the scene's PlayerController.
            _playerTrans = FindObjectOfType<PlayerController>().transform;
        }

        private void Update()
        {
            Vector3 diff = _playerTrans.position - transform.position;
            Vector2 dir = new Vector2(diff.x, diff.y);
            // Vector2.Normalize yields zero for a very short vector, so the iris sits centred when
            // the player is on top of the eye.
            dir.Normalize();
            
            // Offset grows linearly up to _playerMaxDistance, e.g. irisMax 0.2, playerMax 10 and
            // player 5 away give 0.1.
            float t = Mathf.Lerp(0, _irisMaxDistance, Mathf.Clamp01(Vector2.Distance(transform.position, _playerTrans.position) / _playerMaxDistance));

            // z stays at -0.03, keeping the iris in front at a fixed depth.
            _irisTrans.localPosition = new Vector3(dir.x * t, dir.y * t, -0.03f);
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            // Killing running tweens and resetting scale first makes each punch start from the
            // stored size, not a mid-tween one.
            DOTween.Kill(transform);
            transform.localScale = _scale;
            transform.DOPunchScale(Vector3.one * 1.1f, 0.15f, 10);
            _animator.SetTrigger("EyeLid");
            _hitEvent.Invoke();
        }

        public void ScaleDown(float duration)
        {
            IEnumerator Delay()
            {
                yield return new WaitForSeconds(0.1f);
                DOTween.Kill(transform);
                transform.DOScale(Vector3.zero, 0.1f);

                // The collider is off from when shrinking starts until the restore begins, so no
                // hit reactions fire while hidden.
                GetComponent<Collider2D>().enabled = false;
                yield return new WaitForSeconds(duration);
                DOTween.Kill(transform);
                transform.DOScale(_scale, 0.1f);
                GetComponent<Collider2D>().enabled = true;
            }
            StartCoroutine(Delay());
        }
    }
}
