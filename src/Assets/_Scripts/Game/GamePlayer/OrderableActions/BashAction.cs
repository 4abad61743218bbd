/*
 * Stuns a unit for a set time. Bash(time) makes the action invokable and sets the remaining time.
 * The first Action call freezes the Timer (TimeScale 0) and the Animator, saving the animator
 * speed. Each later call counts down, and Stop runs when the time is used up. Stop restores both
 * speeds, clears invokability and raises ComplateEvent.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.AudioControl;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions {
    class BashAction : MonoBehaviour, IOrderableAction, IInitializable, IPlayerComponent, IAudible {
        public int order;

        private float _leftTime;
        private float _animatorSpeed = 1f;
        private Timer _timer;
        private Animator _animator;

        public string AudioTag { get; private set; } = null;

        public void ResetComponent() {
            Stop();
        }

        public void SysReinit(bool isController) { }

        public int Order {
            get {
                return order;
            }
            set {
                order = value;
            }
        }

        public bool IsCanInvoke {
            get;
            set;
        }

        public bool IsContinuous {
            get;
            set;
        }

        public void Action() {
            if(IsContinuous == false) {
                IsContinuous = true;
                if (_timer) {
                    _timer.TimeScale = 0f;
                }
                if (_animator) {
                    // The speed is saved before zeroing so that Stop can restore it.
                    _animatorSpeed = _animator.speed;
                }
                if (_animator) {
                    _animator.speed = 0f;
                }
            }
            // The countdown uses frame time: Bash(1.5) called once per frame at 60 fps ends after
            // about 90 calls.
            _leftTime -= Time.deltaTime;
            if(_leftTime <= 0f) {
                Stop();
            }
        }

        /// <summary>
        /// Stop can also run via ResetComponent without a prior Action; it then restores the last
        /// saved animator speed, which is 1 if Action never ran.
        /// </summary>
        public void Stop() {
            _leftTime = 0f;
            IsCanInvoke = false;
            IsContinuous = false;
            if (_timer) {
                _timer.TimeScale = 1f;
            }
            if (_animator) {
                _animator.speed = _animatorSpeed;
            }
            OnComplateEvent();
        }

        public event Action<IOrderableAction> ComplateEvent;
        private void OnComplateEvent() {
            if(ComplateEvent != null) {
                ComplateEvent(this);
            }
        }

        /// <summary>
        /// A second Bash replaces the remaining time instead of adding to it.
        /// </summary>
        public void Bash(float time) {
            IsCanInvoke = true;
            _leftTime = time;
        }

        public void Init() {
            _timer = GetComponent<Timer>();
            _animator = GetComponent<Animator>();
        }
    }
}
