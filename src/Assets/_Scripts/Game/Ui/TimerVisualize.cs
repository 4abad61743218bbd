/*
 * Shows elapsed match time as MM:SS, counting whole seconds from NetServices' game-start event
 * until its loss event fires. Init must run first to subscribe. Each tick also passes the count to
 * the battle analytics.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets._Scripts.All.Abstract.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Assets._Scripts.Game.Ui
{
    internal class TimerVisualize : MonoBehaviour, IInitializable
    {
        public Text timer_txt;
        private bool isTimerActive;
        private int scondCounter;

        public void Init()
        {
            NetServices.Instance.OnStartGame += StartGameForTimer;
            NetServices.Instance.CommandLoose += EndGameForTimer;
        }

        public void StartGameForTimer()
        {
            StartCoroutine(Timer());
        }

        public void EndGameForTimer(byte _id)
        {
            // The Timer loop sees this only at its next check, up to one second later.
            isTimerActive = false;
        }

        private IEnumerator Timer()
        {
            scondCounter = 0;
            isTimerActive = true;
            while (isTimerActive)
            {
                // The counter goes up before it is shown, so the first frame reads 00:01. After 75
                // ticks it reads 01:15.
                scondCounter++;
                var elapsed = TimeSpan.FromSeconds(scondCounter);
                timer_txt.text = string.Format("{0:D2}:{1:D2}", elapsed.Minutes, elapsed.Seconds);
                //handle analytic event -> battleTime 
                AnalitycsBattle.Instance.SetBattleTime(scondCounter);
                yield return new WaitForSeconds(1);
            }
        }
    }
}
