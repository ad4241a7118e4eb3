using DG.Tweening;
using UnityEngine;

namespace Game
{
    public class LightFollow : MonoBehaviour
    {
        [SerializeField] float _smooth;
        [SerializeField] Transform _target;

        Vector2 _vel;
        // Start is called before the first frame update
        void Start()
        {
            // Detached from its parent so only the SmoothDamp below moves it.
            transform.parent = null;
        }   

        // Update is called once per frame
        void Update()
        {
            // _vel carries SmoothDamp's velocity between frames and must persist.
            transform.position = Vector2.SmoothDamp(transform.position, _target.position, ref _vel, _smooth);
        }
    }
}
