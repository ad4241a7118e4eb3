/*
 * Moves an enemy in random bursts and rolls its visual to match its motion. Start caches the body
 * and starts a coroutine that waits a random time, calls MoveRandom and then starts a new copy of
 * itself, so a push is tried again and again while the object lives. Update reads the body's
 * velocity each frame to turn and spin the rolling transforms. OnDestroy leaves a death effect
 * behind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using BulletHell;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

namespace Game
{
    public class Enemy : MonoBehaviour
    {
        [SerializeField] float _force;
        [SerializeField] float _moveWaitMin;
        [SerializeField] float _moveWaitMax;
        [SerializeField] GameObject _deathEffect;

        Vector2 _newpos;
        Coroutine _coroutine;
        Rigidbody2D _rb;
        bool _moving;

        BouncingObject _bouncingObject;

        [SerializeField] Transform _rollingTrans;
        [SerializeField] Transform _rollingFX;
        
        [SerializeField]
        float _rollingMaxVel;
        [SerializeField]
        float _rollingMaxSpeed;

        void Start()
        {
            _bouncingObject = GetComponent<BouncingObject>();
            _rb = GetComponent<Rigidbody2D>();
            StartCoroutine(MovingHandler());
        }

        IEnumerator MovingHandler()
        {
            // Each wait lasts between _moveWaitMin and _moveWaitMax seconds, and the push lands
            // only if the enemy has nearly stopped by then.
            yield return new WaitForSeconds(UnityEngine.Random.Range(_moveWaitMin, _moveWaitMax));
            MoveRandom();
            StartCoroutine(MovingHandler());
        }

        Vector3 localRot;

        void Update()
        {
            Vector2 newRot = _rb.velocity.normalized;

            float rotMagnitude = _rb.velocity.magnitude;

            if(rotMagnitude > 1)
            {
                _rollingTrans.DOKill();

                // Spin rate grows linearly with speed and stops growing at _rollingMaxVel. With
                // _rollingMaxVel at 10, a speed of 5 gives half of _rollingMaxSpeed in degrees per
                // second.
                float rotSpeed = Mathf.Lerp(0, _rollingMaxSpeed, Mathf.Clamp01(rotMagnitude / _rollingMaxVel));
               
                localRot.y -= rotSpeed * Time.deltaTime;

                transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, Vector2.SignedAngle(Vector2.right, newRot));
                _rollingTrans.localRotation = Quaternion.Euler(localRot.x, localRot.y, localRot.z);

                // The effect stays hidden below speed 5 and then scales as speed/15 times 2. Speed
                // 7.5 gives scale 1, and speed 15 or more gives 2.
                if(rotMagnitude >= 5)
                    _rollingFX.localScale = Vector3.one * Mathf.Lerp(0, 2f, Mathf.Clamp01(rotMagnitude / 15));
                else
                    _rollingFX.localScale = Vector3.zero;
            }
            else
            {
                // Below speed 1 the spin eases back to zero over 0.2 s and the stored angle is
                // reset, so the next roll starts from rest.
                _rollingTrans.DOLocalRotate(Vector3.zero, 0.2f);
                localRot = Vector3.zero;
            }
        }

        void MoveRandom()
        { 
             // Only a nearly stopped enemy gets a new push, so a move already under way is not cut
             // short.
             if (_rb.velocity.magnitude < 0.1f)
             {
                Vector2 newpos = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                newpos.Normalize();

                // Up to 100 random directions are tried, and the first one whose ray hits nothing
                // on the Mouth layer is kept. If every try is blocked, the last direction drawn is
                // used anyway.
                for (int i = 0; i < 100; i++)
                {
                    if (Physics2D.Raycast(transform.position, newpos, Mathf.Infinity, LayerMask.GetMask("Mouth"))) 
                    {
                        newpos = new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                        newpos.Normalize();
                    }
                    else
                    {
                        break;
                    }
                }
                newpos.Normalize();
                _rb.velocity = newpos * _force;
             }
        }

        void OnDestroy()
        {
            // The effect is placed at a fixed z of -3 rather than at the enemy's own z.
            Instantiate(_deathEffect, new Vector3(transform.position.x, transform.position.y, -3f), Quaternion.identity);
        }
    }
}
