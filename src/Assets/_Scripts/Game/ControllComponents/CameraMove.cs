/*
 * Scrolls the camera sideways with a one-finger horizontal drag, keeps it sliding with decaying
 * inertia after release, and shapes the view by z position: higher and farther back near the
 * middle of the range, lower and closer toward the ends. Init must run first, since it sets the
 * camera and the range values that Scroll and ClampCameraPosition read. At game start the camera
 * goes to minPos for the main player and to maxPos otherwise. Both movers share _backOffset, so
 * each call shifts the camera only by the change in pull-back.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets._Scripts.Game.ControllComponents
{
    internal class CameraMove : MonoBehaviour, IInitializable
    {
        private const int NO_TOUCH = -1;

        [Header("Camera clamp")]
        public Vector3 minPos;
        [Header("Camera clamp")]
        public Vector3 maxPos;
        public float CenterCameraHeigh;
        public float CameraBack;
        public float ScrollReduceForce = 3;
        /// <summary>
        /// Pull-back along _viewDirection that is already applied; each call adds only the
        /// difference, so the offset never accumulates.
        /// </summary>
        private float _backOffset;
        private float _lastDelta;
        private Camera _camera;

        private readonly Vector3 _viewDirection = new Vector3(-1.003f, -1.707f, -1.003f);
        private float _centerZ;
        private float _borderDist;
        private float _scaleDist;
        private Vector3 _privInput;

        private int _touchId = NO_TOUCH;

        public void Init()
        {
            NetServices.Instance.OnStartGame += delegate
            {
                ClampCameraPosition(NetServices.Instance.IsMainPlayer ? minPos : maxPos);
                Scroll(0);
            };
            _camera = Camera.main;
            // Example: a z range of 0..100 gives _centerZ 50, _borderDist 60 and _scaleDist 40.
            // Mathf.Lerp clamps its factor to 0..1.
            _centerZ = minPos.z + ((maxPos.z - minPos.z) / 2);
            _borderDist = ((maxPos.z - minPos.z) / 2) * 1.2f;
            _scaleDist = _borderDist - 20;
            _camera.transform.position = new Vector3(_camera.transform.position.x,
                minPos.y + Mathf.Lerp(0, CenterCameraHeigh, 1 - (Mathf.Abs((_centerZ) - _camera.transform.position.z) / _borderDist)),
                _camera.transform.position.z);
        }
        private void Update()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.touches[i];
                // The first finger to begin is tracked, and every other finger is skipped until
                // that one ends or is canceled.
                if (_touchId == NO_TOUCH)
                {
                    if (touch.phase != TouchPhase.Began)
                        continue;
                    _touchId = touch.fingerId;
                }
                if (touch.fingerId != _touchId)
                    continue;
                _touchId = touch.fingerId;
                switch (touch.phase)
                {
                    case TouchPhase.Moved:
                        _lastDelta = touch.deltaPosition.x;
                        Scroll(_lastDelta);
                        break;
                    case TouchPhase.Ended:
                    {
                        _touchId = NO_TOUCH;
                        break;
                    }
                    case TouchPhase.Canceled:
                    {
                        _touchId = NO_TOUCH;
                        break;
                    }
                }
            }
            if (_touchId != NO_TOUCH)
                return;
            // Inertia runs only while no finger is held. Each frame the delta is scaled by 1 -
            // deltaTime * ScrollReduceForce; for example, 10 at 0.02 s with force 3 becomes 9.4.
            if(_lastDelta!=0)
            {
                _lastDelta = ReduceAbs(_lastDelta, _lastDelta*Time.deltaTime*ScrollReduceForce);
                Scroll(_lastDelta);
            }
        }

        public void Scroll(float delta)
        {
            _camera.transform.position -= _camera.transform.right.normalized * delta/25;
            // Leaving the z range snaps the whole position, x and y included, to minPos or maxPos.
            if (_camera.transform.position.z < minPos.z)
            {
                _camera.transform.position = minPos;
            }
            if (_camera.transform.position.z > maxPos.z)
            {
                _camera.transform.position = maxPos;
            }
            delta = Mathf.Abs(_centerZ - _camera.transform.position.z);
            // k is 1 within 20 units of the center and falls linearly beyond that. For example, z
            // 0 in the range above is 50 away, giving (60 - 50) / 40 = 0.25.
            var k = delta < 20 ? 1 : (_borderDist - delta) / _scaleDist;
            var backOffset = Mathf.Lerp(0, CameraBack, k);
            _camera.transform.position = new Vector3(_camera.transform.position.x, minPos.y + Mathf.Lerp(0, CenterCameraHeigh, k),
                _camera.transform.position.z)
                                         - _viewDirection * (backOffset - _backOffset);
            _backOffset = backOffset;
            _privInput = Input.mousePosition;
        }

        /// <summary>
        /// Returns 0 instead of crossing zero, so inertia stops rather than reversing direction.
        /// </summary>
        private static float ReduceAbs(float x, float delta)
        {
            var result = (x) - delta;
            return Mathf.Sign(result) == Mathf.Sign(x) ? result : 0;
        }


        /// <summary>
        /// Jumps to position without the z clamp, then applies the same height and pull-back as
        /// Scroll.
        /// </summary>
        public void ClampCameraPosition(Vector3 position)
        {
           
            _camera.transform.position= position;
            var delta = Mathf.Abs(_centerZ - _camera.transform.position.z);
            var k = delta < 20 ? 1 : (_borderDist - delta) / _scaleDist;
            var backOffset = Mathf.Lerp(0, CameraBack, k);
            _camera.transform.position = new Vector3(_camera.transform.position.x, minPos.y + Mathf.Lerp(0, CenterCameraHeigh, k),
                _camera.transform.position.z)
                                         - _viewDirection * (backOffset - _backOffset);
            _backOffset = backOffset;
            
        }
    }
}
