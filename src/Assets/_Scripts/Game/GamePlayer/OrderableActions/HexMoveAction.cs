/*
 * Moves a unit hex by hex toward its target's hex. CheckTarget picks the goal hex: the target's
 * own hex, or a friendly static target's hex when the unit is closer than its minimum range. Each
 * Action call asks HexMoveObject for the next node when none is set, records that node as the
 * unit's current hex, turns toward it and moves by Velocity. Reaching or passing the node raises
 * ComplateEvent, and the handler Init subscribes re-runs CheckTarget. Speed and minimum range
 * follow ObjectStats events, and the animator is refreshed on every ninth call.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.HexPathfinding;
using Assets._Scripts.AudioControl;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions {
    [AddComponentMenu("PlayerObject/HexMoveAction")]
    [RequireComponent(typeof(TargetSystem))]
    class HexMoveAction : MonoBehaviour, IOrderableAction, IInitializable, IPlayerComponent, IAudible {
        public int orger;
        public bool isCanInvoke = false;
        public string MoveAnimationName;
        public string AnimControlVar;
        public float GroundLevel = 3.4f;
        public float SpeedToStartAnimation;
        public string audioTag = null;

        [HideInInspector]
        public float Speed;

        public string AudioTag {
            get {
                return audioTag;
            }
        }

        /// <summary>
        /// Starting above 8 makes the first Action call apply the animation speed at once.
        /// </summary>
        private int _frameCount = 20;
        private float _animSpeed;
        private float _maxSpeed;
        private float _rotationSpeed;
        private float _minDistSqr;
        /// <summary>
        /// The previous call's squared distance. A larger value on the next call means the unit has
        /// passed the node.
        /// </summary>
        private float _privSqrMagnitude;
        private HexMoveObject _moveObject;
        private TargetSystem _targetSystem;
        private Animator _animator;
        private Quaternion _targetAngle;
        private PathNode _nextNode;
        private PathNode _targetHex;
        private PathNode _privNode;
        private Vector3 _direction;

        public Vector3 Velocity {
            get {
                return _direction * Speed;
            }
        }
        public int Order {
            get {
                return orger;
            }
            set {
                orger = value;
            }
        }

        public bool IsCanInvoke {
            get {
                return isCanInvoke;
            }
            set {
                isCanInvoke = value;
            }
        }

        public bool IsContinuous {
            get;
            set;
        }

        public void SetAnimationSpeed(float speed) {
            _animSpeed = speed;
            // Below 0.1 the animator speed is left as it is. Otherwise it scales, so speed 3 with
            // SpeedToStartAnimation 2 gives 1.5.
            if(_animSpeed > 0.1f) {
                _animator.speed = _animSpeed / SpeedToStartAnimation;
            }
            _animator.SetFloat(AnimControlVar, _animSpeed);
        }

        public void Action() {
            if(!IsContinuous) {
                IsContinuous = true;
                _animSpeed = Speed = _maxSpeed;
            }

            // A unit with no speed stops its animation and completes at once.
            if(Speed <= 0f && _maxSpeed <= 0f) {
                _animSpeed = 0f;
                SetAnimationSpeed(_animSpeed);
                _frameCount = 0;
                OnComplate();
                return;
            }

            _frameCount++;
            if(_frameCount > 8) {
                SetAnimationSpeed(_animSpeed);
                _frameCount = 0;
            }

            if (_nextNode == null) {
                if (_targetHex == null) {
                    CheckTarget();
                }

                // The hex is assigned before the unit arrives, so the unit occupies the hex it is
                // heading to. Resetting the previous distance to MaxValue keeps the first check
                // from counting as a pass.
                _targetSystem.Current.Hex = _nextNode = _moveObject.GetNextNode(_targetHex);
                _privSqrMagnitude = float.MaxValue;
                
                // Getting back the node just reached means no progress is possible, so the unit
                // halts and completes.
                if(_privNode == _nextNode) {
                    _animSpeed = Speed =0f;
                    _nextNode = null;
                    OnComplate();
                    return;
                }

                if(_maxSpeed > 0f) {
                    _animSpeed = Speed = _maxSpeed;
                }

                _direction = (_nextNode.Position - transform.position).Mask(1, 0, 1).normalized;
                // LookRotation is skipped for a zero vector, keeping the previous facing.
                if(_direction != Vector3.zero) {
                    _targetAngle = Quaternion.LookRotation(_direction);
                }
            }

            var sqrMagnitude = (_nextNode.Position - transform.position).Mask(1, 0, 1).sqrMagnitude;
            
            // Restarts movement when the unit was halted while still away from the node.
            if(Speed <= 0f && sqrMagnitude > 0.1f) {
                _direction = (_nextNode.Position - transform.position).normalized.Mask(1, 0, 1);
                if (_maxSpeed > 0f) {
                    Speed = _maxSpeed;
                }
            }

            // The node counts as reached within about 0.45 units (squared 0.2), or when the
            // distance grows. For example, 0.3 followed by 0.35 counts as reached.
            if (sqrMagnitude < 0.2f || sqrMagnitude > _privSqrMagnitude) {
                Speed = _maxSpeed;
                _privNode = _nextNode;
                OnComplate();
                _nextNode = null;
            }
            _privSqrMagnitude = sqrMagnitude;


            // The unit still moves this call after reaching a node, using the old direction.
            transform.position += Velocity * Time.deltaTime;
            transform.rotation = Quaternion.Lerp(transform.rotation, _targetAngle, Time.deltaTime * _rotationSpeed);
            transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
        }

        public void Stop() {
            IsContinuous = false;
            _animator.SetFloat(AnimControlVar, 0f);
            // Speed becomes 0 with IsContinuous false, so the next Action restores the maximum
            // speed.
            Speed = 0f;
            _frameCount = 20;
        }

        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent() {
            // The path is cleared, height is snapped to GroundLevel, and the move object's node is
            // resynced with TargetSystem's hex.
            _moveObject.ClearPath();
            transform.position = new Vector3(transform.position.x, GroundLevel, transform.position.z);
            Stop();
            _moveObject.CurrentNode = _targetSystem.Current.Hex;
        }

        public void SysReinit(bool isController) { }

        protected void OnComplate() {
            ComplateEvent?.Invoke(this);
        }

        public void Init() {
            _moveObject = new HexMoveObject(GridBuilder.Instance.Grid);
            _rotationSpeed = 6f;
            SysReinit(NetServices.Instance.IsMainPlayer);
            _animator = GetComponent<Animator>();
            _targetSystem = GetComponent<TargetSystem>();
            var objectStats = GetComponent<ObjectStats>();
            _maxSpeed = objectStats.Speed;
            _minDistSqr = objectStats.MinRangeSqr;
            // _maxSpeed always follows the new value, but the current Speed changes only if the
            // value is positive and the unit is already moving.
            objectStats.OnSpeedChanged += value => {
                _maxSpeed = value;
                if (value <= 0f) {
                    return;
                }
                if(Speed > 0f) {
                    Speed = value;
                }
            };
            objectStats.OnMinRangeChanged += value => _minDistSqr = value * value;

            _moveObject.TargetSystem = _targetSystem;
            _moveObject.MoveLevel = objectStats.IsFly ? 1 : 0;
            // Every completion re-picks the goal hex.
            ComplateEvent += e => CheckTarget();
        }

        private void CheckTarget() {
            if(_targetSystem.Target == null) {
                return;
            }
            // Closer than minimum range, the unit heads for NearFriendstatictarget's hex instead
            // of the target's.
            if (_minDistSqr > (transform.position - _targetSystem.Target.position).sqrMagnitude) {
                _targetHex = _targetSystem.NearFriendstatictarget().Hex;
            }
            else {
                _targetHex = _targetSystem.TargetObject.Hex;
            }
        }
    }
}
