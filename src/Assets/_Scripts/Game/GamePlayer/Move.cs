/*
 * Steers a unit toward an enemy on every call of Action, adjusting speed and animation to what a
 * short forward ray finds. The steering decision is refreshed only on every ninth call. At each
 * refresh it picks the target from TargetSystem, casts the ray, and sets _targetAngle, _speed and
 * _rotationSpeed. Every call then turns part of the way toward _targetAngle and moves forward.
 * GetAngle supplies a sidestep heading when a unit that is not an obstacle blocks the way. Init
 * must run before Action, because it fetches the Animator, TargetSystem and ObjectStats and sets
 * the ray mask.
 */
using System;
using UnityEngine;

using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.FightSystem;

namespace Assets._Scripts.Game.GamePlayer
{
    [AddComponentMenu("PlayerObject/Move")]
    [RequireComponent(typeof(TargetSystem))]
    class Move : MonoBehaviour, IOrderableAction, IInitializable, IPlayerComponent, IAudible
    {
        public int orger;

        public float GroundLevel = 3.4f;

        public int Order
        {
            get { return orger; }
            set { orger = value; }
        }

        public bool isCanInvoke;

        public string MoveAnimationName;
        public string AnimControlVar;
        /// <summary>
        /// Divisor for Animator.speed. At _speed 3 with this at 2, the animation plays at 1.5 times
        /// its normal rate. The divisor is only applied while _speed exceeds 0.1.
        /// </summary>
        public float SpeedToStartAnimation;
        private float _maxSpeed = 3f;


        private Transform _privTarget;

        private TargetSystem _targetSystem;

        private Animator _animator;
        private Vector3 _velocity;
        private LayerMask _mask;
        private RaycastHit _hit;
        /// <summary>
        /// Two slots are enough for the unit's own collider plus one other. Hits on the unit's own
        /// transform are skipped below.
        /// </summary>
        private RaycastHit[] _hits = new RaycastHit[2];

        private int _count;
        /// <summary>
        /// Starts above 8, so the very first Action call refreshes the target and ray at once
        /// instead of waiting nine calls.
        /// </summary>
        private int _frameCount = 20;

        private float _lastSideTime;

        private bool _isLeft;
        private Quaternion _targetAngle;



        public string AudioTag { get; private set; }

        public bool IsCanInvoke { get { return isCanInvoke; } set { isCanInvoke = value; } }


        /// <summary>
        /// Returns an absolute yaw in degrees. If the flat direction to _target is more than 90
        /// degrees off forward, it flips _isLeft and returns the heading that faces the target: yaw
        /// 30 with the target 120 degrees to the right gives 150. Otherwise it returns yaw plus or
        /// minus 90. It keeps the previous side while calls come less than a second apart, and
        /// picks a side at random once a second has passed.
        /// </summary>
        public float GetAngle()
        {
            Vector3 myPos = this.transform.position;
            myPos.y = 0;

            Vector3 trgPos = _target.position;
            trgPos.y = 0;

            // Vector3.Angle is unsigned and lies in 0..180; it is made negative when the target
            // lies to the left, so adding it turns the unit toward the target.
            float angle = Vector3.Angle(trgPos - myPos, this.transform.forward);
            if (Vector3.Cross(this.transform.forward, trgPos - myPos).y < 0) angle = -angle;

            if (_privTarget == null || _target == null)
            {
                _privTarget = _target;
            }
            else if (_privTarget != _target)
            {
                // On a target switch it snaps the yaw by the signed angle straight away, skips
                // the side logic and keeps the new target, so later calls sidestep again.
                _privTarget = _target;
                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y + angle, 0);              
                return transform.eulerAngles.y;
            }
            if (Mathf.Abs(angle) > 90)
            {
                _isLeft = !_isLeft;
                _lastSideTime = Time.time;
                return transform.eulerAngles.y + angle;
            }

            if (Time.time - _lastSideTime < 1f)
            {
                _lastSideTime = Time.time;
                return transform.eulerAngles.y + (_isLeft ? (-90) : 90);
            }

            _lastSideTime = Time.time;
            // Random.Range with int bounds excludes 2, so this is an even choice between 0 (left)
            // and 1 (right).
            _isLeft = UnityEngine.Random.Range(0, 2) < 1;
            return transform.eulerAngles.y + (_isLeft ? (-90) : 90);
        }

        public bool IsContinuous { get; set; }

        public float _speed;
        private float _rotationSpeed;
        private float _minDistSqr;
        private Transform _target;
        private int _obstacleLayer;
        public void Action()
        {
            IsContinuous = true;

            _frameCount++;

            if (_frameCount > 8)
            {
                // Compares squared distances, which avoids a square root. When the unit is nearer
                // to TargetSystem.Target than the distance whose square is _minDistSqr, it steers
                // toward NearFriendstatictarget instead.
                if (_minDistSqr > (transform.position - _targetSystem.Target.position).sqrMagnitude)
                {
                    _target = ((Component)_targetSystem.NearFriendstatictarget()).transform;
                }
                else
                {
                    _target = _targetSystem.Target;
                }

                var ray = new Ray(transform.position + Vector3.up, transform.forward);
                _frameCount = 0;
                _count = Physics.RaycastNonAlloc(ray, _hits, 2.5f, _mask);
                bool isDirect = true;

                if (_count > 1)
                {
                    // With two hits, the one that is not the unit itself counts. If that hit is
                    // the current target, isDirect becomes false without touching _targetAngle or
                    // _speed, so the previous heading and speed carry on.
                    _hit = _hits[0].transform == transform ? _hits[1] : _hits[0];


                    if (_hit.transform == _target)
                    {
                        isDirect = false;
                    }
                }
                else if (_count > 0)
                {
                    if (_hits[0].transform != transform)
                    {
                        // The single new hit is a blocker unless it is the current target.
                        if (_hits[0].transform != _target) // unknowing Target
                        {
                            _hit = _hits[0];
                        }                        
                        else
                        {
                            _targetAngle = Quaternion.LookRotation(_target.position - transform.position);
                            isDirect = false;
                            _speed = _maxSpeed;
                            _rotationSpeed = 6;
                        }
                    }
                    else
                    {
                        _targetAngle = Quaternion.LookRotation(_target.position - transform.position);
                        isDirect = false;
                        _speed = _maxSpeed;
                        _rotationSpeed = 6;
                    }
                }
                else
                {
                    // Nothing ahead, so face the target and restore full speed. The two branches
                    // above do the same when the only hit is the unit itself or the target.
                    _targetAngle = Quaternion.LookRotation(_target.position - transform.position);
                    isDirect = false;
                    _speed = _maxSpeed;
                    _rotationSpeed = 6;
                }

                

                if (isDirect)
                {
                    // Each refresh that still finds a blocker halves the speed: from 3 it goes to
                    // 1.5, then 0.75, until a clear refresh restores _maxSpeed.
                    _speed /= 2;
                    _rotationSpeed = 6;
                    if (_hit.transform.gameObject.layer == _obstacleLayer)
                    {
                        // An obstacle is passed by mirroring the vector from the unit to the hit
                        // point about the surface normal. The unit then aims at the hit point plus
                        // 1.1 times that mirrored vector.
                        Vector3 direct = Vector3.Reflect(_hit.point - transform.position, _hit.normal);
                        _targetAngle = Quaternion.LookRotation(direct * 1.1f + _hit.point - transform.position);
                    }
                    else
                    {
                        // Check isn't this target already attacked our target
                        _targetSystem.CheckTarget(_hit);

                        if (_hit.transform != _targetSystem.Target)
                        {
                            _targetAngle = Quaternion.Euler(0, GetAngle(), 0);
                        }
                        else
                        {
                            _targetAngle = Quaternion.LookRotation(_target.position - transform.position);
                        }
                    }
                }
                if (_speed > 0.1f)
                {
                    _animator.speed = _speed / SpeedToStartAnimation;
                }
                _animator.SetFloat(AnimControlVar, _speed);
            }


            // The lerp factor is deltaTime times 6, which closes about a tenth of the remaining
            // turn per frame at 60 frames per second. Because the lerp is unclamped, a frame
            // longer than a sixth of a second carries the rotation past _targetAngle.
            transform.rotation = Quaternion.LerpUnclamped(transform.rotation, _targetAngle, Time.deltaTime * _rotationSpeed);

            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);

            transform.position += transform.forward * _speed * Time.deltaTime;

        }

        public event Action<IOrderableAction> ComplateEvent;

        public void Stop()
        {
            _animator.SetFloat(AnimControlVar, 0);
            IsContinuous = false;
            _animator.SetFloat(AnimControlVar, 0);
            OnComplate();
        }

        protected void OnComplate()
        {
            var handler = ComplateEvent;
            if (handler != null) handler(this);
        }

        public void ResetComponent()
        {
            transform.position = new Vector3(transform.position.x, GroundLevel, transform.position.z);
            _speed = _maxSpeed;
            Stop();
        }

        public void SysReinit(bool isController)
        {
        }

        public void Init()
        {
            _rotationSpeed = 6f;
            _obstacleLayer = LayerMask.NameToLayer("Obstacle");
            _mask = LayerMask.GetMask("Command1", "Command2", "Obstacle");

            SysReinit(NetServices.Instance.IsMainPlayer);
            _animator = GetComponent<Animator>();

            _targetSystem = GetComponent<TargetSystem>();

            var stats = GetComponent<ObjectStats>();
            _maxSpeed = stats.Speed;
            _minDistSqr = stats.MinRangeSqr;
            stats.OnSpeedChanged += value => _maxSpeed = value;
            // Min-range changes are squared here, so 2 becomes 4, to match the squared distance
            // compared in Action. The initial MinRangeSqr is used as given.
            stats.OnMinRangeChanged += value => _minDistSqr = value * value;
        }
    }
}
