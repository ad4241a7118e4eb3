/*
 * On entering, waits a set number of seconds, then switches the machine to a state picked at
 * random from a list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using PridaVik.Tools;

namespace Game
{
    public class FaceStateIdle : StateMonoBehaviour<FaceController>
    {
        [SerializeField] private float _idleDurationInSeconds;
        [SerializeField] 
        private List<StateMonoBehaviour<FaceController>> _possibleNextStates =
            new List<StateMonoBehaviour<FaceController>>();

        public override void OnEnter()
        {
            StartCoroutine(IdleWaitCoroutine());
        }

        private IEnumerator IdleWaitCoroutine()
        {
            yield return new WaitForSeconds(_idleDurationInSeconds);

            // Switch takes a type, so each entry stands for its class; an empty list throws here.
            StateMachine.Switch(_possibleNextStates[UnityEngine.Random.Range(0, _possibleNextStates.Count)].GetType());
        }
    }    
}
