using DG.Tweening;
using UnityEngine;

namespace BulletHell
{
    /// <summary>
    /// Shakes the main camera. A new shake kills the running one and starts from the rest place,
    /// so shakes that overlap don't drift the camera.
    /// </summary>
    public static class CameraShake
    {
        static Transform _camera;
        static Vector3 _restPosition;

        public static void ShakeOnce(float duration, int vibrato, Vector3 strength)
        {
            var cam = Camera.main.transform;
            if (cam != _camera)
            {
                _camera = cam;
                _restPosition = cam.position;
            }
            cam.DOKill();
            cam.position = _restPosition;
            cam.DOShakePosition(duration, strength, vibrato);
        }
    }
}
