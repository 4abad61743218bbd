/*
 * Moves a remote copy of a unit on this client from networked state. Init subscribes handlers on
 * the object's PlayerDataHandler for velocity, speed, position, rotation, death, attack and effect
 * states. The handlers mostly store corrections, and Update, active only when this client is not
 * the main player, extrapolates position by the last velocity and eases toward the last reported
 * position and rotation. Skill effects add their activation time to a lock that pauses movement.
 * Death disables the component until a revival, after which the next position and rotation are
 * snapped rather than blended.
 */
using System;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.Sync
{
    /// <summary>
    /// Пересылает данные по сети и синхронизирует движения объекта на сцене
    /// </summary>
    [AddComponentMenu("PlayerObject/Sync/ObjectMoveSync")]
    class ObjectMoveSync : MonoBehaviour, IPlayerComponent, IInitializable
    {
        private bool _firstTake, _isDeath, _isAttack, _isPositionSync;

        private Vector3 _correctPlayerPos = Vector3.zero;
        private Quaternion _correctPlayerRot = Quaternion.identity;
        private Vector3 _velocity;
        private float _groundLevel;

        private EffectController _effectController;
        private float _lockTime;

        private HexMoveAction _moveAction;
        private PlayAudio _audio;
        

        public void Init()
        {
            var stream = GetComponent<PlayerDataHandler>();

            // Регистрация событий состояний
            stream.RegistrateEvent(ObjectStateId.Velocity, new Action<float, float>(OnVelocitySync));
            stream.RegistrateEvent(ObjectStateId.Speed, new Action<float>(OnSpeedSync));
            stream.RegistrateEvent(ObjectStateId.Position, new Action<float, float>(OnPositinSync));
            stream.RegistrateEvent(ObjectStateId.Rotation, new Action<Quaternion>(OnRotationSync));
            stream.RegistrateEvent(ObjectStateId.IsDeath, new Action<bool>(OnDeathSync));
            stream.RegistrateEvent(ObjectStateId.IsAttack, new Action<bool>(OnAttack));
            stream.RegistrateEvent(ObjectStateId.UseEffects, new Action<ObjectEffect>(OnEffeckSync));

            _moveAction = GetComponent<HexMoveAction>();
            // Positions are synced only as x and z, so every corrected position is placed at this
            // fixed height, taken from HexMoveAction when present.
            _groundLevel = _moveAction ? _moveAction.GroundLevel : 3.4F;
            _effectController = GetComponent<EffectController>();
        }


        void OnAttack(bool isAttack)
        {
            _isAttack = isAttack;
            // Zeroing velocity stops Update's extrapolation while attacking, and OnPositinSync
            // ignores corrections until the flag clears.
            if (_isAttack) _velocity = Vector3.zero;
        }

        void OnEffeckSync(ObjectEffect effect)
        {
            if (_effectController == null)
                return;

            var skill = _effectController.GetSkill(effect);
            if (skill == null)
                return;
            // Locks stack: two effects of 0.5 s arriving together freeze movement for about one
            // second.
            _lockTime += skill.ActivateTime;
        }

        void OnDeathSync(bool isDeath)
        {
            _isDeath = isDeath;
            // Disabling on death halts Update; on revival _firstTake makes the next position sync
            // snap instead of blend.
            enabled = !isDeath;
            _velocity = Vector3.zero;
            if (!isDeath) _firstTake = true;
        }

        void OnRotationSync(Quaternion rotation)
        {
            if (_firstTake)
            {
                transform.rotation = rotation;
                _correctPlayerRot = rotation;
            }
            // _firstTake is cleared only by OnPositinSync, so every rotation that arrives before
            // the first position after a reset also snaps.
            _correctPlayerRot = rotation;
        }

        void OnSpeedSync(float speed)
        {
            if (!_moveAction) return;

            _moveAction.SetAnimationSpeed(speed);
        }

        void OnVelocitySync(float x, float z)
        {
            _velocity = new Vector3(x, 0, z);
        }

        void OnPositinSync(float x, float z)
        {
            _correctPlayerPos = new Vector3(x, _groundLevel, z);
            if (_firstTake)
            {
                transform.position = _correctPlayerPos;
                _firstTake = false;
                return;
            }
            if (_isAttack) return;
            var distance = (transform.position.Mask(1, 0, 1) - _correctPlayerPos.Mask(1, 0, 1)).sqrMagnitude;
            // The value is a squared distance: above 9 (a gap over 3 units) it snaps, above 5
            // (about 2.24 units) it blends at 6 times frame time, otherwise at 3.
            if (distance > 3*3 || _firstTake)
            {
                transform.position = _correctPlayerPos;
            }
            else if (distance > 5)
            {
                transform.position = Vector3.Lerp(transform.position, _correctPlayerPos, Time.deltaTime * 6);
            }
            else
            {
                transform.position = Vector3.Lerp(transform.position, _correctPlayerPos, Time.deltaTime * 3);
            }
        }

        void Update()
        {
            if (!NetServices.Instance.IsMainPlayer)
            {
                // While a skill lock remains, neither blending nor extrapolation runs.
                if (_lockTime > 0)
                {
                    _lockTime -= Time.deltaTime;
                    return;
                }

                // A live unit with no velocity drifts toward the last reported position; a moving
                // one follows its velocity instead.
                if (!_isDeath && _velocity == Vector3.zero)
                {
                    transform.position = Vector3.Lerp(transform.position, _correctPlayerPos, Time.deltaTime * 3);
                }
                else
                {
                    _isPositionSync = false;
                }
                if(_velocity == Vector3.zero) return;
                transform.position += _velocity * Time.deltaTime;
                transform.rotation = Quaternion.Lerp(transform.rotation, _correctPlayerRot, Time.deltaTime * 5);
                if (_moveAction)
                {
                    // A new step sound starts only once the previous clip's end time has passed,
                    // so clips do not overlap.
                    if (_audio == null || _audio.endTime <= Time.time)
                        _audio = AudioPlayer.Instance.PlayOnObject(transform, _moveAction.AudioTag);
                }
            }
        }

        public void Stop()
        {
        }

        public void ResetComponent()
        {
            _firstTake = true;
        }

        public void SysReinit(bool isController)
        {
            enabled = !isController;
        }
    }
}
