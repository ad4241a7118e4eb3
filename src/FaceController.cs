/*
 * Keeps one Anger value that starts at its maximum, drains every frame and is topped up by Eat.
 * Update turns the value into the laugh morph amount, a global shader float and the game-over
 * check. Each Eat runs the EatArea coroutine, which hands the mouth to the close morph for a
 * one-second chomp. Start also builds a state machine from this object's state components and
 * enters FaceStateIdle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using PridaVik.Tools;

namespace Game
{
    public class FaceController : MonoBehaviour
    {
        [SerializeField] private SpriteShapeMovement _MouthCloseShapeMorph;
        [SerializeField] private SpriteShapeMovement _MouthLaughShapeMorph;
        [SerializeField] private AnimationCurve _MouthEatCurve;

        public float Anger;
        [SerializeField] private float _maxAnger;
        [SerializeField] private float _angerDecreaseSpeed;
        [SerializeField] private Image _angerBar;
        [SerializeField] private GameObject _chompParticle;
        [SerializeField] private Transform _chompPos;
        [SerializeField] private List<AudioClip> _laughingSounds;
        private bool isEating;
        private PlayerController pc;
        void Start()
        {
            pc = FindObjectOfType<PlayerController>();

            // Starting full means the check in Update cannot fire until the value has drained for
            // _maxAnger / _angerDecreaseSpeed seconds, e.g. 100 / 5 = 20 s.
            Anger = _maxAnger;

            new StateMachine<FaceController>(this, GetComponents<StateMonoBehaviour<FaceController>>()).Switch(typeof(FaceStateIdle));
        }

        public void Eat(float gain)
        {
            // The int overload of Random.Range excludes its upper bound, so any clip can be
            // picked; an empty list throws here.
            SoundManager.PlaySound(_laughingSounds[UnityEngine.Random.Range(0,_laughingSounds.Count)]);
                
            Anger += gain;
            // Only eating clamps; the drain in Update does not, which is how the value can go
            // below zero.
            Anger = Mathf.Clamp(Anger, 0, _maxAnger);
            StartCoroutine(EatArea());
        }

        void Update()
        {
            Anger -= _angerDecreaseSpeed * Time.deltaTime;
            UpdateBar();

            if (!isEating)
            {
                _MouthLaughShapeMorph.Amount = Mathf.Clamp01(Anger / _maxAnger);
            }

            // Once below zero, the pc.Alive test is what keeps this from running again after the
            // player is no longer alive.
            if (Anger < 0 && pc.Alive)
            {
                FindObjectOfType<GameManager>().EndGame();
            }
        }

        void UpdateBar()
        {
            Shader.SetGlobalFloat("_Anger", Mathf.Clamp01(Anger / _maxAnger));
        }

        private IEnumerator EatArea()
        {
            isEating = true;
            _MouthLaughShapeMorph.enabled = false;
            _MouthCloseShapeMorph.enabled = true;

            float t = 0;
            float eatAnimationDuration = 1f;
            bool one = false;
            bool two = false;
            while (t < eatAnimationDuration)
            {
                t += Time.deltaTime;
                // Chomp particles appear at 10% and 60% of the second; if one frame crosses both
                // marks, else-if puts the second on the next frame.
                if (t / eatAnimationDuration >= 0.1f && !one)
                {
                    Instantiate(_chompParticle, _chompPos.position, Quaternion.identity);
                    one = true;
                } 
                else if (t / eatAnimationDuration >= 0.6f && !two)
                {
                    Instantiate(_chompParticle, _chompPos.position, Quaternion.identity);
                    two = true;
                }

                // The curve is sampled on progress from 0 to 1.
                _MouthCloseShapeMorph.Amount = _MouthEatCurve.Evaluate(Mathf.Clamp01(t / eatAnimationDuration));
                
                yield return null;
            }

            // Re-enabling the laugh morph hands the mouth back to Update's Anger-driven amount.
            isEating = false;
            _MouthLaughShapeMorph.enabled = true;
            _MouthCloseShapeMorph.enabled = false;
        }
    }
}
