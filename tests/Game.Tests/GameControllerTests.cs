/*
 * Starts a GameController with no unit databases and one child unit, then checks that the first
 * frame sets up the battle settings and initialises the unit's stats. Also checks that the unit's
 * Timer fires its events on game time. Since an event that stops its own timer still runs only
 * once, Stop must run only the events still waiting.
 */
using Assets._Scripts.All;
using Assets._Scripts.Data;
using Assets._Scripts.Game.GamePlayer;
using UnityEngine;
using UnityStandIn;
using Xunit;
using GameController = Assets._Scripts.Game.GameController;

namespace Game.Tests
{
    public class GameControllerTests
    {
        [Fact]
        public void StartSetsUpTheBattleAndInitsTheHierarchyWhoseTimersRunOnGameTime()
        {
            Engine.Reset();
            CrossSettings.BattleSettings = null;
            ObjectStats stats = null;
            Timer timer = null;
            Engine.Build(() =>
            {
                var controller = new GameObject("Game").AddComponent<GameController>();
                controller.UnitsDatabases = new UnitsDatabase[0];
                controller.GameUIControllerObject = new GameObject("UI");
                var unit = new GameObject("Unit");
                unit.transform.SetParent(controller.transform);
                stats = unit.AddComponent<ObjectStats>();
                stats.hp = 120;
                timer = unit.AddComponent<Timer>();
            });
            // Before the first frame, Hp is still 0.
            Assert.Equal(0, stats.Hp);

            Engine.Frame(0.1f);
            Assert.NotNull(CrossSettings.BattleSettings);
            // After the first frame, Hp has been taken from the unit's hp field.
            Assert.Equal(120, stats.Hp);

            // as the unit's controller resets its components on spawn
            timer.ResetComponent();
            float firedAt = -1;
            // Added at time 0.1, so the event is due at 1.6. It has not fired by 1.5 and has fired
            // by 1.8, giving a time between 1.6 and 1.9.
            timer.AddTimeEvent(1.5f, () => firedAt = Time.time, false);
            Engine.Run(1.4f, 0.1f);
            Assert.Equal(-1, firedAt);
            Engine.Run(0.3f, 0.1f);
            Assert.InRange(firedAt, 1.6f, 1.9f);

            // An event that stops its own timer runs once: Stop runs only the events still waiting.
            var runs = 0;
            timer.AddTimeEvent(0.1f, () => { if (runs++ == 0) timer.Stop(); }, false);
            Engine.Run(0.3f, 0.1f);
            Assert.Equal(1, runs);
            Assert.Empty(Engine.Errors);
            // Clears the shared settings for the tests that follow.
            CrossSettings.BattleSettings = null;
        }
    }
}
