/*
 * Inspector-driven helpers that feed fake game events into QuestData to exercise quests. The
 * public fields pick which resource, chest kind or battle setup is used, and each public method
 * takes a count; chest openings and battle wins are spread over time by coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MainMenu.AdditionsToQuest.Testing
{
    public class TestingQuests : MonoBehaviour
    {
        public int SpendResources_id;
        public int OpenChest_id;
        public int wb_RacePlayer; // кем играю
        public int wb_RaceEnemy;  // с кем сражаюсь
        public int wb_TimeSeconds ; // время боя
        public int wb_Buildings = 1; // количество зданий

        /// <summary>
        /// Тратим игровые деньги. id : 0 - золото, 1 - талаин , 2 - кристералы
        /// </summary>
        /// <param name="count"> Кол-во</param>
        public void SpendResources(int count)
        {
            // Ids other than 0, 1 and 2 do nothing.
            if (SpendResources_id == 0)
            {
                QuestData.AddSpendGold(count);
            }
            else if (SpendResources_id == 1)
            {
                QuestData.AddSpendTalisman(count);
            }
            else if (SpendResources_id == 2)
            {
                QuestData.AddSpendCrystal(count);
            }
        }

        /// <summary>
        /// Открытые сундуков. 0 - деревянный, 1 - золотой
        /// </summary>
        /// <param name="count"> Кол-во</param>
        public void OpenChest(int count)
        {
            StartCoroutine(LoopOpenChest(count));
        }
        /// <summary>
        /// Sends count openings of the selected kind 0.02 s apart; any id other than 0 or 1 just
        /// waits through the loop.
        /// </summary>
        IEnumerator LoopOpenChest(int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (OpenChest_id == 0)
                {
                    QuestData.OpenChest("Wood");
                }
                else if (OpenChest_id == 1)
                {
                    QuestData.OpenChest("Gold");
                }

                yield return new WaitForSeconds(0.02f);
            }
        }

        /// <summary>
        /// Задает параметров для квеста
        /// </summary>
        /// <param name="count"> Кол-во</param>
        public void WinBattle(int count)
        {
            StartCoroutine(LoopWinBattle(count));
        }
        IEnumerator LoopWinBattle(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Inspector values are shifted by one before the cast, so wb_RacePlayer 0 becomes
                // RaceType value 1.
                UserData.RaceType playerRace = (UserData.RaceType)(wb_RacePlayer + 1);
                UserData.RaceType enemyRace = (UserData.RaceType)(wb_RaceEnemy + 1);
                // Each of the count wins uses the same races, time and building count, 0.1 s
                // apart.
                QuestData.EndOfBattles(playerRace, enemyRace, wb_TimeSeconds, 1, wb_Buildings);
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
