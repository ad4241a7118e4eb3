// A small replacement for DOTween (not DOTween), written from the game's calls: tweens of a
// Transform, from its value when made to the end value at duration, advanced in scaled time by
// one hidden ticker object that survives scene loads.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        internal Transform target;
        internal float duration, elapsed;
        internal Action<float> apply;
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static GameObject _ticker;

        // Stops every tween of the target where it stands.
        public static int Kill(object target) => _tweens.RemoveAll(t => ReferenceEquals(t.target, target));

        internal static Tween Add(Transform target, float duration, Action<float> apply)
        {
            if (_ticker == null)
            {
                _ticker = new GameObject("[DOTween]", typeof(Ticker));
                UnityEngine.Object.DontDestroyOnLoad(_ticker);
            }
            var tween = new Tween { target = target, duration = duration, apply = apply };
            _tweens.Add(tween);
            return tween;
        }

        class Ticker : MonoBehaviour
        {
            void Update()
            {
                foreach (var tween in _tweens.ToList())
                {
                    if (tween.target == null)
                    {
                        _tweens.Remove(tween);
                        continue;
                    }
                    tween.elapsed += Time.deltaTime;
                    float progress = tween.duration > 0 ? Mathf.Clamp01(tween.elapsed / tween.duration) : 1;
                    tween.apply(progress);
                    if (progress >= 1)
                        _tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target) => DOTween.Kill(target);

        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localRotation.eulerAngles;
            return DOTween.Add(target, duration, p => target.localRotation = Quaternion.Euler(Vector3.Lerp(from, endValue, p)));
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            return DOTween.Add(target, duration, p => target.localScale = Vector3.Lerp(from, endValue, p));
        }

        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            return DOTween.Add(target, duration, p => target.position = Vector3.Lerp(from, endValue, p));
        }

        // Swings around the start vibrato times, fading, and ends back at the start.
        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10)
        {
            Vector3 from = target.localScale;
            return DOTween.Add(target, duration, p => target.localScale = from + punch * (Mathf.Sin(p * Mathf.PI * vibrato) * (1 - p)));
        }

        // Moves to the end while rising numJumps times by jumpPower.
        public static Tween DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 from = target.position;
            return DOTween.Add(target, duration, p =>
                target.position = Vector3.Lerp(from, endValue, p) + Vector3.up * (jumpPower * Mathf.Abs(Mathf.Sin(p * Mathf.PI * numJumps))));
        }

        // A new random offset within strength vibrato times a second, fading to the start.
        public static Tween DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10)
        {
            Vector3 from = target.position, offset = Vector3.zero;
            int step = -1;
            return DOTween.Add(target, duration, p =>
            {
                if ((int)(p * duration * vibrato) != step)
                {
                    step = (int)(p * duration * vibrato);
                    offset = new Vector3(UnityEngine.Random.Range(-strength.x, strength.x), UnityEngine.Random.Range(-strength.y, strength.y), UnityEngine.Random.Range(-strength.z, strength.z));
                }
                target.position = from + offset * (1 - p);
            });
        }
    }
}
