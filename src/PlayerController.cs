/*
 * Launches the player like a slingshot. A mouse press fixes an anchor point, holding the button
 * slows time to a tenth and draws a bounce preview, and releasing sets the body's velocity
 * opposite to the drag, scaled by its length. The same drag fraction sets the cooldown, and no new
 * aim can begin during it. Start unparents the rendered visual and the aim markers so they move on
 * their own, and collisions trigger sound, camera shake and particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BulletHell;
using DG.Tweening;

namespace Game
{
    public class PlayerController : MonoBehaviour
    {
        /// <summary>
        /// This is the z = 0 plane; the mouse ray is intersected with it to get the cursor's world
        /// position.
        /// </summary>
        private static readonly Plane _plane = new Plane(Vector3.forward, Vector3.zero);
        /// <summary>
        /// Checked at the top of Update and cleared by the game manager to stop all input.
        /// </summary>
        public bool Alive = false;

        [SerializeField] float _maxForce;
        
        [SerializeField] Transform _aimingTransform;
        [SerializeField] float _maxDistance;
        [SerializeField] Transform _toMouseCursor;
        [SerializeField] Transform _playerVisual;
        [SerializeField] float _visualSmoothSpeed;

        [SerializeField] float _maxCooldownTime;

        [SerializeField] Transform _startedAimingFrom;

        [SerializeField] GameObject _hitParticle;
        [SerializeField] GameObject _hitWallParticle;
        [SerializeField] AudioClip[] _wallHitSound;
        [SerializeField] AudioClip _enemyHitSound;
        [SerializeField] AudioClip _startPullingBackSound;
        
        [SerializeField] LineRenderer _previewLine;
        [SerializeField] LineRenderer _previewLine2;

        [SerializeField] LayerMask _previewLineMask;

        Rigidbody2D _rigidbody;

        Camera _camera;

        Vector2 _lastInputDir;

        Vector2 _lastFramePosition;

        Vector2 _mousePressedPos;
        
        bool _cd;
        bool _aiming;
        /// <summary>
        /// Stays true until the first frame of a press, so the anchor is recorded once per press
        /// and rearmed on release.
        /// </summary>
        bool _once;

        Transform _emptyTrans;

        void Start()
        {
            Alive = true;
            _toMouseCursor.gameObject.SetActive(false);
            _toMouseCursor.transform.parent = null;
            _rigidbody = GetComponent<Rigidbody2D>();
            _camera = Camera.main;
            _aimingTransform.gameObject.SetActive(false);
            _startedAimingFrom.gameObject.SetActive(false);
            // These transforms are detached so they no longer move with the body. _playerVisual
            // catches up by lerping toward the body at the end of Update.
            _playerVisual.parent = null;
            _startedAimingFrom.parent = null;
            _once = true;
            _emptyTrans = Instantiate(new GameObject("empty")).transform;
        }

        // Update is called once per frame
        void Update()
        {
            if (!Alive)
                return;

            var ray = _camera.ScreenPointToRay(Input.mousePosition);
            _plane.Raycast(ray, out var distance);
            Vector2 mousePos = ray.GetPoint(distance);

            if (Input.GetMouseButton(0))
            {
                // The anchor is taken on every press, even during cooldown. If the button is held
                // until the cooldown ends, aiming then starts from the original press point.
                if (_once)
                {
                    _mousePressedPos = mousePos;
                    _startedAimingFrom.position = _mousePressedPos;
                    _startedAimingFrom.position = new Vector3(_startedAimingFrom.position.x, _startedAimingFrom.position.y, -0.5f);
                    _once = false;
                }
                // Aiming needs the cooldown to be over and a time scale above zero. It then drops
                // the time scale to 0.1 until release.
                if (!_aiming && !_cd && Time.timeScale > 0)
                {
                    SoundManager.PlaySound(_startPullingBackSound,3f);
                    _aiming = true;
                    Time.timeScale = 0.1f;
                    _startedAimingFrom.gameObject.SetActive(true);
                    _toMouseCursor.gameObject.SetActive(true);
                }
            }
            // Pulling back launches the other way, since the direction runs from cursor to anchor.
            // The drag fraction is capped at 1: with _maxDistance at 4, a 2-unit drag gives 0.5,
            // and anything past 4 gives 1.
            _lastInputDir = (_mousePressedPos - mousePos).normalized;
            float interpolation = Vector2.Distance(_mousePressedPos, mousePos) / _maxDistance;
            interpolation = Mathf.Min(interpolation, 1f);
            if (_aiming)
            {
                // The preview spans at most 15 units, scaled by the fraction (7.5 units at 0.5),
                // and does not depend on _maxForce.
                SetPreviewLine(_lastInputDir, interpolation * 15);
                _toMouseCursor.transform.position = _startedAimingFrom.transform.position;
                // The arrow points from the anchor toward the cursor, and its x scale stretches to
                // the cursor distance.
                _toMouseCursor.right = -_lastInputDir;

                _toMouseCursor.transform.localScale = new Vector3(Vector3.Distance(_toMouseCursor.transform.position, mousePos), _toMouseCursor.transform.localScale.y, _toMouseCursor.transform.localScale.z);
            }
            if (Input.GetMouseButtonUp(0) && _aiming)
            {
                _aiming = false;
                // Releasing restores normal time, launches at the drag fraction times _maxForce in
                // the pull direction, starts a cooldown scaled by the same fraction and clears
                // both preview lines.
                Time.timeScale = 1f;
                _aimingTransform.gameObject.SetActive(false);
                _startedAimingFrom.gameObject.SetActive(false);
                _toMouseCursor.gameObject.SetActive(false);

                _rigidbody.velocity = _lastInputDir * interpolation * _maxForce;

                StartCoroutine(Cooldown(interpolation));

                _previewLine.positionCount = 0;
                _previewLine2.positionCount = 0;
            }
            // Any release, whether or not it was aiming, rearms the anchor for the next press.
            if (Input.GetMouseButtonUp(0))
                _once = true;

            _playerVisual.transform.position = Vector3.Lerp(_playerVisual.transform.position, transform.position, Time.deltaTime * _visualSmoothSpeed);
        }

        IEnumerator Cooldown(float multiplier)
        {
            _cd = true;
            // The global _CD shader value stays at 1 for the whole cooldown. For example, a drag
            // of half the maximum waits half of _maxCooldownTime.
            Shader.SetGlobalInt("_CD", 1);
            var cd = _maxCooldownTime * multiplier;
            yield return new WaitForSeconds(cd);
            Shader.SetGlobalInt("_CD", 0);
            _cd = false;
        }

        void SetPreviewLine(Vector2 dir, float distance)
        {
            // A circle of radius 1.25 is swept along the aim direction, and a hit on a trigger
            // counts as a clear path.
            RaycastHit2D hit = Physics2D.CircleCast(transform.position, 1.25f, dir, distance, _previewLineMask);

            if (hit.collider == null || hit.collider.isTrigger)
            {
                _previewLine.positionCount = 2;
                _previewLine.SetPosition(0, transform.position);
                _previewLine.SetPosition(1, (Vector2)transform.position + dir * distance);


                _previewLine2.positionCount = 2;
                _previewLine2.SetPosition(0, transform.position);
                _previewLine2.SetPosition(1, (Vector2)transform.position + dir * distance);

            }
            else
            {
                // On a hit the line bends once: it runs to the contact point, then goes on along
                // the reflected direction for the distance left. A 7.5-unit preview that hits at 3
                // units keeps 4.5 units after the bounce. Both renderers get the same points.
                float distance2 = Vector2.Distance(transform.position, hit.point);

                _emptyTrans.transform.up = hit.normal;

                // These Debug lines are drawing aids that show only in the editor.
                Debug.DrawLine(hit.point, hit.point + hit.normal);
                Vector2 reflection = Vector2.Reflect(dir, hit.normal);

                Debug.DrawLine(hit.point, hit.point + reflection, Color.red);

                _previewLine.positionCount = 3;
                _previewLine.SetPosition(0, transform.position);
                _previewLine.SetPosition(1, (Vector2)transform.position + dir * distance2);
                _previewLine.SetPosition(2, hit.point + reflection * (distance - distance2));    

                _previewLine2.positionCount = 3;
                _previewLine2.SetPosition(0, transform.position);
                _previewLine2.SetPosition(1, (Vector2)transform.position + dir * distance2);
                _previewLine2.SetPosition(2, hit.point + reflection * (distance - distance2));
            }

            
        }

        private void OnCollisionEnter2D(Collision2D other)
        {
            // An enemy hit gets its own sound, a stronger shake and a particle halfway between the
            // two bodies. The return skips the wall effects.
            if (other.gameObject.CompareTag("Enemy"))
            {
                SoundManager.PlaySound(_enemyHitSound);
                CameraShake.ShakeOnce(0.1f, 10, Vector3.one * 0.5f);
                Instantiate(_hitParticle, (other.transform.position + transform.position) / 2, Quaternion.identity);
                return;
            }

            // Any other contact counts as a wall. It plays a random clip from _wallHitSound, which
            // must not be empty, and places a particle one unit along the current velocity.
            SoundManager.PlaySound(_wallHitSound[UnityEngine.Random.Range(0, _wallHitSound.Length)]);
            CameraShake.ShakeOnce(0.05f, 10, Vector3.one * 0.3f);
            Instantiate(_hitWallParticle, (Vector2)transform.position + _rigidbody.velocity.normalized, Quaternion.identity);
        }
    }
}
