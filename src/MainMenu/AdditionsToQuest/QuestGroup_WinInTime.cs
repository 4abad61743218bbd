/*
 * Quest group for winning within a time limit: the reported value replaces the progress instead of
 * adding to it, and each quest whose taskCount is at least that value is credited with its full
 * taskCount. For example, a value of 90 completes quests with taskCount 120 and 180 but not one
 * with 60.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace MainMenu.AdditionsToQuest
{
    public class QuestGroup_WinInTime : QuestGroupBasic
    {
        public QuestGroup_WinInTime() : base(QuestType.WinInTime)
        {

        }

        public override void SetProgress(int[] progress)
        {
            CurrentProgress = progress[0];
            RequestController.Helper.StartCoroutine(SendingRequest(progress));
        }

        protected override IEnumerator SendingRequest(int[] progress)
        {
            foreach (var item in quests)
            {
                if (item.taskCount >= progress[0])
                {
                    item.AddProgress(item.taskCount);
                    yield return new WaitForSeconds(0.05f);
                }
            }
        }
    }
}
