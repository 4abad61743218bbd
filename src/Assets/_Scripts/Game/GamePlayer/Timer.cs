/*
 * Runs delayed callbacks on a per-object clock. ResetComponent starts a coroutine that advances
 * _time by scaled frame time each frame. The coroutine runs every due action from the head of a
 * list kept sorted by due time, and AddTimeEvent inserts new events relative to the current clock.
 * Stop runs each pending non-ignorable action at once, drops the ignorable ones, clears the list
 * and stops the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    [AddComponentMenu("PlayerObject/Timer")]
    public class Timer : MonoBehaviour, IPlayerComponent, IInitializable
    {
        public float DafaultTimeScale = 1;
        private float _time = 0;
        private List<TimeAction> _timeActions = new List<TimeAction>();

        float _timeScale = 1;


        /// <summary>
        /// Multiplies frame time on the clock: at 0.5, an event due in 2 seconds takes 4 seconds of
        /// game time.
        /// </summary>
        public float TimeScale
        {
            get { return _timeScale; }
            set
            {
                if (value == _timeScale) return;
                _timeScale = value;
            }
        }

        public void Stop()
        {
            // Non-ignorable actions are forced to run early; ignorable ones, such as LifeTime's Hp
            // change and ObjectSpawnAction's next spawn, are dropped.
            for (var i = 0; i < _timeActions.Count; i++)
            {
                if(_timeActions[i].IsIgnorable) continue;
                _timeActions[i].Action.Invoke();
            }
            _timeActions.Clear();
            if (_coroutine != null) StopCoroutine(_coroutine);
            _coroutine = null;
        }

        private Coroutine _coroutine;
        public void ResetComponent()
        {
            TimeScale = DafaultTimeScale;
            // Starts at most one coroutine; a second reset only restores the scale.
            if (_coroutine != null) return;
            _coroutine = StartCoroutine(_Timer());
        }

        IEnumerator _Timer()
        {
            // The clock restarts at 0 with each new coroutine.
            _time = 0;
            while (true)
            {
                _time += Time.deltaTime * TimeScale;
                var i = 0;
                while (i < _timeActions.Count)
                {
                    if(_timeActions[i].Time <= _time)
                    {
                        // Marked ignorable first, so a Stop called by the action does not run it again.
                        _timeActions[i].IsIgnorable = true;
                        _timeActions[i].Action.Invoke();

                        // An action that called Stop empties the list, so the coroutine ends
                        // itself instead of removing from an empty list.
                        if (_timeActions.Count == 0)
                        {
                            _coroutine = null;
                            yield break;
                        }
                        // Due items always run from index 0 of the sorted list. An event the
                        // action adds with a non-negative delay sorts after it, so index 0 is
                        // still the one that just ran.
                        _timeActions.RemoveAt(0);
                    }
                    else break;
                }
                yield return null;
            }
        }

        public void AddTimeEvent(float time, Action action, bool isIgnorable)
        {
            time += _time;
            var timeAction = new TimeAction() {Time = time, Action = action, IsIgnorable = isIgnorable};
            int j;
            for (j = 0; j < _timeActions.Count; j++)
            {
                // The strict comparison places a new event after existing ones with the same time,
                // so equal times run in insertion order. At _time 3, a 2 second delay is due at 5.
                if (_timeActions[j].Time > timeAction.Time) break;
            }
            if(j >= _timeActions.Count) //current is max time
                _timeActions.Add(timeAction);
            else
                _timeActions.Insert(j, timeAction);
        }

        public void RemoveTimeEvent(Action action)
        {
            // Matches by delegate equality and removes every match.
            _timeActions.RemoveAll(ta => ta.Action == action);
        }

        public void SysReinit(bool isController)
        {
            
        }

        public event Action<float> TimeScaleUpdate;

        protected void OnTimeScaleUpdate(float scale)
        {
            if (TimeScaleUpdate == null) return;
            TimeScaleUpdate(scale);
        }

        public void Init()
        {}

        private class TimeAction
        {
            public float Time;
            public Action Action;
            public bool IsIgnorable;
        }
    }
}
