/*
 * Runs the waves, score, timer and end states of a level. Start launches SpawnNextWave, which
 * opens the level, swaps in the wave's scene object and adds each spawned enemy to _aliveEnemies.
 * SacrificeLamb takes enemies out of that list, and emptying it after spawning has finished starts
 * the next wave, until running out of waves calls WonGame. Update shows elapsed time only while
 * the cached PlayerController is alive, so clearing Alive in EndGame or WonGame freezes the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using BulletHell;
using DG.Tweening;
using TMPro;

namespace Game
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the last instance that ran it.
        /// </summary>
        public static GameManager Singleton;
        [SerializeField] GameObject _enemyPrefab;
        [SerializeField] GameObject _mickeyPrefab;
        [SerializeField] AudioClip _music;
        [SerializeField] AudioClip _sheepSound;

        [SerializeField] SpriteRenderer _levelRenderer;
        [SerializeField] Sprite _spriteOpen;
        [SerializeField] Sprite _spriteClosed;
        [SerializeField] AudioClip _openSound;
        [SerializeField] AudioClip _closeSound;
        [SerializeField] AnimationCurve _transitionCurve;

        List<GameObject> _aliveEnemies = new List<GameObject>();

        [SerializeField] List<Transform> _spawnPoints = new List<Transform>();
        [SerializeField] List<Wave> _waves = new List<Wave>();
        int _waveIndex;
        /// <summary>
        /// True while SpawnNextWave is still placing enemies, so SacrificeLamb cannot start another
        /// wave in the middle of a spawn.
        /// </summary>
        bool _spawning;

        public int Score { get; private set; }

        [SerializeField] GameObject particle;
        [FormerlySerializedAs("_scoreText")][SerializeField] TMP_Text timertext;
        [SerializeField] GameObject _endScreen;
        [SerializeField] GameObject _wonGameObject;
        [SerializeField] RectTransform _targetRectTransform;
        [SerializeField] RectTransform _story;

        PlayerController pc;

        [SerializeField] Transform[] _groupsToMoveWhenGoal;
        [SerializeField] AudioClip _wonGameMusic;
        [SerializeField] AudioClip _boooo;

        /// <summary>
        /// Filled in Awake in the same order as _groupsToMoveWhenGoal, so index i holds the start
        /// position of group i.
        /// </summary>
        List<Vector3> _groupsToMoveWhenGoalStartPos = new List<Vector3>();

        private void Awake()
        {
            Singleton = this;
            SoundManager.PlayMusic(_music);
            pc = FindObjectOfType<PlayerController>();

            foreach(var obj in _groupsToMoveWhenGoal)
            {
                _groupsToMoveWhenGoalStartPos.Add(obj.position);
            }
        }
        // Start is called before the first frame update
        void Start()
        {
            StartCoroutine(SpawnNextWave());
        }

        // Update is called once per frame
        void Update()
        {
            if (pc.Alive)
            {
                timertext.text = FormatElapsedTime(Time.timeSinceLevelLoad);
            }
        }

        string FormatElapsedTime(float elapsedSeconds)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(elapsedSeconds);
            // Minutes, seconds and milliseconds are separate TimeSpan parts, so 65.25 s prints as
            // 01:05:250. Milliseconds can take three digits, and minutes go back to 00 after an
            // hour.
            return string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
        }

        public void SacrificeLamb(GameObject enemy)
        {
            Score++;
            SoundManager.PlaySound(_sheepSound);
            _aliveEnemies.Remove(enemy);
            // Removing the last alive enemy, once the wave has spawned them all, starts the shader
            // transition and the next wave together.
            if(_aliveEnemies.Count < 1 && !_spawning)
            {
                StartCoroutine(Transition());
                StartCoroutine(SpawnNextWave());
            }
            // Each group is snapped back to its recorded start before it jumps, so a jump cut
            // short by a quick second kill never leaves it out of place.
            for (int i = 0; i < _groupsToMoveWhenGoal.Length; i++)
            {
                _groupsToMoveWhenGoal[i].DOKill();
                _groupsToMoveWhenGoal[i].position = _groupsToMoveWhenGoalStartPos[i];

                // Integer Range leaves out its top value, so a group makes 1 to 4 jumps with power
                // 6 or 7. Duration grows with the jump count; for example, 3 jumps at 0.3 s take
                // 0.9 s.
                int jumpTimes = UnityEngine.Random.Range(1, 5);
                _groupsToMoveWhenGoal[i].DOJump(_groupsToMoveWhenGoal[i].position + Vector3.up, UnityEngine.Random.Range(6, 8), jumpTimes, UnityEngine.Random.Range(0.2f, 0.4f) * jumpTimes);
            }
        }

        IEnumerator SpawnNextWave()
        {
            // When every wave has been used, _waveIndex equals the list size, and the game is won
            // instead of spawning.
            if(_waveIndex == _waves.Count)
            {
                WonGame();
                yield break;
            }
            // The post-increment makes _waveIndex 1-based for the counter shown just below.
            Wave wave = _waves[_waveIndex++];
            _spawning = true;

            UIManager.Singleton.UpdateWaveCounter(_waveIndex);
            UIManager.Singleton.Punch();

            List<int> usedSpawnPoints = new List<int>();

            _levelRenderer.sprite = _spriteOpen;
            SoundManager.PlaySound(_openSound);
            // The open sprite and sound get 0.4 s before the previous wave object, found by its
            // Wave tag, is replaced.
            yield return new WaitForSeconds(0.4f);
            var oldWave = GameObject.FindGameObjectWithTag("Wave");
            if(oldWave != null)
                Destroy(oldWave);
            var waveObj = Instantiate(wave.WaveObj, Vector3.zero, Quaternion.identity);
            waveObj.transform.localScale = Vector3.zero;
            waveObj.transform.DOScale(Vector3.one, 0.3f);
            for (int i = 0; i < wave.EnemyCount; i++)
            {
                int index = UnityEngine.Random.Range(0, _spawnPoints.Count);
                // Rerolls until an unused spawn point comes up, so no two enemies of a wave share
                // a point. EnemyCount must not exceed the number of spawn points, or this loop
                // never ends.
                while (usedSpawnPoints.Contains(index))
                    index = UnityEngine.Random.Range(0, _spawnPoints.Count);
                // Each enemy takes 0.6 s: 0.5 s before its spawn particle and another 0.1 s before
                // the enemy itself appears.
                yield return new WaitForSeconds(0.5f);
                usedSpawnPoints.Add(index);
                Instantiate(particle, _spawnPoints[index].position, Quaternion.identity);

                yield return new WaitForSeconds(0.1f);
                // A draw below 1 out of the range 0 to 7 picks _mickeyPrefab, which makes about
                // one enemy in seven a mickey.
                var enemy = Instantiate(UnityEngine.Random.Range(0f, 7f) < 1 ? _mickeyPrefab : _enemyPrefab, _spawnPoints[index].position,Quaternion.identity);

                _aliveEnemies.Add(enemy);
            }
            SoundManager.PlaySound(_closeSound);
            _levelRenderer.sprite = _spriteClosed;
            _spawning = false;
        }

        IEnumerator Transition()
        {
            float t = 0;
            float endTime = 1f;

            while(t < endTime)
            {
                t += Time.deltaTime;
                // Drives the global _Transition value along the curve over one second. The clamp
                // makes the last frame evaluate the curve at exactly 1.
                Shader.SetGlobalFloat("_Transition", _transitionCurve.Evaluate(Mathf.Clamp01(t / endTime)));
                yield return null;
            }
        }

        public void EndGame()
        {
            // Clearing Alive stops both the player's input and the timer in Update.
            FindObjectOfType<PlayerController>().Alive = false;
            _endScreen.SetActive(true);
            SoundManager.PlayMusic(_boooo);
        }

        public void WonGame()
        {   
            pc.Alive = false;
            print("WON GAME WON GAME WON GAME");
            _wonGameObject.SetActive(true);
            // The story panel scrolls to the target position over 110 seconds.
            _story.DOMove(_targetRectTransform.position, 110);
            SoundManager.PlayMusic(_wonGameMusic);
        }
    }

    /// <summary>
    /// Serializable so that waves can be edited as a list in the inspector.
    /// </summary>
    [Serializable]
    public class Wave
    {
        public int EnemyCount;
        public GameObject WaveObj;
    }
}
