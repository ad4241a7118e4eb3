// Stand-in for the Unity engine and its TextMeshPro and SpriteShape packages (not Unity): plain
// holders of what the game sets. Nothing is drawn; the AudioSource prints what it starts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;

        /// <summary>
        /// Unity plays the clip's audio; here nothing sounds, and loop only picks the word written,
        /// so a looping clip is printed once and never repeats.
        /// </summary>
        public void Play() => Console.WriteLine($"[speaker] {(loop ? "music" : "sound")} {clip?.name}");
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Console.WriteLine($"[speaker] sound {clip?.name} x{volumeScale}");
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class LineRenderer : Component
    {
        [SerializeField] List<Vector3> _positions = new List<Vector3>();

        public int positionCount
        {
            get => _positions.Count;
            set => _positions = Enumerable.Range(0, value).Select(i => i < _positions.Count ? _positions[i] : Vector3.zero).ToList();
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
    }

    // No animation runs: a trigger stays set.
    public class Animator : Behaviour
    {
        public readonly HashSet<string> triggers = new HashSet<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Linear between keys, held past the ends.
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            int next = Array.FindIndex(keys, k => k.time > time);
            if (next < 0) return keys[keys.Length - 1].value;
            if (next == 0) return keys[0].value;
            Keyframe a = keys[next - 1], b = keys[next];
            return Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _listeners.Add(call);
        public void Invoke() => _listeners.ForEach(call => call());
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour { }

    public class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text { }
}

namespace UnityEngine.U2D
{
    public class Spline
    {
        readonly List<(Vector3 position, Vector3 left, Vector3 right)> _points = new List<(Vector3, Vector3, Vector3)>();

        public int GetPointCount() => _points.Count;
        public void InsertPointAt(int index, Vector3 point) => _points.Insert(index, (point, Vector3.zero, Vector3.zero));
        public Vector3 GetPosition(int index) => _points[index].position;
        public Vector3 GetLeftTangent(int index) => _points[index].left;
        public Vector3 GetRightTangent(int index) => _points[index].right;
        public void SetPosition(int index, Vector3 point) => _points[index] = (point, _points[index].left, _points[index].right);
        public void SetLeftTangent(int index, Vector3 tangent) => _points[index] = (_points[index].position, tangent, _points[index].right);
        public void SetRightTangent(int index, Vector3 tangent) => _points[index] = (_points[index].position, _points[index].left, tangent);
    }

    public class SpriteShapeController : Behaviour
    {
        public Spline spline = new Spline();
    }
}
