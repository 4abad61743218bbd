/*
 * Groups the quests of one QuestType and derives the group summary from them. The constructor
 * registers the type name with GroupNameSave; AddQuest accepts quests of that type and updates
 * MaxTaskCount and CurrentProgress, and Initialization sorts only the quests added so far by
 * position. SetProgress updates the total and then passes the same amount to every quest from a
 * coroutine on RequestController.Helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MainMenu.AdditionsToQuest
{
    public class QuestGroupBasic
    {
        public QuestGroupBasic(QuestType tpQuest)
        {
            TypeQuest = tpQuest;
            GroupNameSave.AddCurrentQuestName(TypeQuest.ToString());
            CurrentProgress = 0;
            quests = new List<QuestDescription>();
        }

        public QuestType TypeQuest { get; private set; }
        public string NameGroup { get { return QConvertEnum.QTypeToStr(TypeQuest); } }
        public int CurrentProgress { get; protected set; }
        public int MaxTaskCount { get; private set; }
        public List<QuestDescription> quests;

        public virtual void AddQuest(QuestDescription quest)
        {
            if(quest.GetQuestType != TypeQuest)
            {
                Debug.LogErrorFormat("AddQuest: квест {0} не из этой {1} групи", quest.GetQuestType, TypeQuest.ToString());
                return;
            }

            // MaxTaskCount becomes the largest taskCount seen, and CurrentProgress the largest
            // progress among quests not in NotCompleted status; quests with progress 3
            // (NotCompleted) and 2 (Ready) leave it at 2.
            if (MaxTaskCount < quest.taskCount)
            {
                MaxTaskCount = quest.taskCount;
            }

            if(quest.Status != QuestStatus.NotCompleted )
            {
                if(CurrentProgress < quest.progress)
                {
                    CurrentProgress = quest.progress;
                }
            }

            quests.Add(quest);
        }
        public virtual void Initialization()
        {
            quests.Sort((a, b) => a.position.CompareTo(b.position));
        }

        /// <summary>
        /// Only progress[0] is used, and an empty array throws. The quests are updated 0.05 s
        /// apart, so with 4 quests the last one gets its progress about 0.15 s after the first.
        /// </summary>
        public virtual void SetProgress(params int[] progress)
        {
            CurrentProgress += progress[0];
            RequestController.Helper.StartCoroutine(SendingRequest(progress));
        }

        protected virtual IEnumerator SendingRequest(params int[] progress)
        {
            foreach(var item in quests)
            {
                item.AddProgress(progress[0]);
                yield return new WaitForSeconds(0.05f);
            }
        }

        public virtual void SetInNew()
        {
            GroupNameSave.SeveName(TypeQuest.ToString());
        }

        public virtual bool GetInNew()
        {
            return GroupNameSave.IsNew(TypeQuest.ToString());
        }

        public virtual bool GetReward()
        {
            foreach (QuestDescription item in quests)
            {
                if (item.Status == QuestStatus.Ready)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An empty group counts as all received.
        /// </summary>
        public virtual bool GetAllReceived()
        {
            foreach (QuestDescription item in quests)
            {
                if(item.Status != QuestStatus.Received)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
