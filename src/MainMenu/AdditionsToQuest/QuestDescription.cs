/*
 * Models daily quests read from server JSON. Enum parsers turn the server's group, status and
 * award strings into enums, and each has a fallback for unknown text. QAwardsInfo holds an award
 * range scaled by the player's race title, and QuestDescription holds one quest with its awards.
 * Every status change goes through one setter, which keeps the static CarriedOut count of quests
 * waiting for their reward. AddProgress sends progress to the server, and the server's reply, not
 * local arithmetic, decides whether a quest becomes Ready.
 */
using System.Collections.Generic;


namespace MainMenu.AdditionsToQuest
{
    #region Enums
    /// <summary>
    /// Quest groups; the names are the server's "group" strings.
    /// </summary>
    public enum QuestType
    {
        /// <summary>
        /// Fallback for group strings that do not parse; QuestData skips quests of this type.
        /// </summary>
        _unknown,
        UseGold,
        UseTalisman,
        UseCrystal,
        OpenWoodChest,
        OpenGoldChest,
        Builder,
        WarTimer,
        WinVsHuman,
        WinVsNatures,
        WinVsNaga,
        WinInTime,
        WinBattleCounts,
        WinThreeRaces,
        WinInRow,
        FinishDailyQuest
    }

    /// <summary>
    /// NotStarted and NotCompleted are other names of New: a quest the player has not begun.
    /// </summary>
    public enum QuestStatus
    {
        New,
        NotStarted = New,
        NotCompleted = New,
        InProgress,
        Ready,
        Received
    }

    public enum QAwardsType
    {
        Golds,
        Talismans,
        Crystals,
        Chests
    }

    public static class QConvertEnum
    {
        public static QuestType StrToQType(string str)
        {
            try
            {
                // Enum.Parse here is case-sensitive and also accepts numeric strings, so "3" gives
                // OpenWoodChest, and a number outside the enum is returned as is. Unknown names
                // throw and end in the catch.
                return (QuestType)System.Enum.Parse(typeof(QuestType), str);
            }
            catch (System.Exception)
            {
                UnityEngine.Debug.LogErrorFormat("string To QuestType: неизвестный тип {0}", str);
                return QuestType._unknown;
            }
        }

        public static string QTypeToStr(QuestType tpQst)
        {
            return tpQst.ToString();
        }

        public static QuestStatus StrToQStatus(string str)
        {
            switch (str)
            {
                // Server status strings are lower-case with underscores; an unknown one logs and
                // counts as New.
                case "new":
                    return QuestStatus.New;
                case "in_progress":
                    return QuestStatus.InProgress;
                case "ready":
                    return QuestStatus.Ready;
                case "received":
                    return QuestStatus.Received;
            }
            UnityEngine.Debug.LogErrorFormat("string To QuestStatus: {0}", str);
            return QuestStatus.New;
        }

        public static QAwardsType StrToQAwardsType(string str)
        {
            switch (str)
            {
                case "golds":
                    return QAwardsType.Golds;

                case "talismans":
                    return QAwardsType.Talismans;

                case "crystals":
                    return QAwardsType.Crystals;

                // The server sends "chest" in the singular.
                case "chest":
                    return QAwardsType.Chests;
            }
            UnityEngine.Debug.LogErrorFormat("string To QuestAwards: {0}", str);
            return QAwardsType.Golds;
        }
    }
    #endregion

    public class QAwardsInfo
    {
        private string type;
        private int minValue;
        private int maxValue;

        public QAwardsInfo(Boomlagoon.JSON.JSONObject js)
        {

            type = js.GetString("typeAward");
            // A chest award always has value 1, and the min and max fields are not read for it.
            if (type == "chest")
            {
                minValue = 1;
                maxValue = 1;
            }
            else
            {
                minValue = (int)js.GetNumber("minValueAward");
                maxValue = (int)js.GetNumber("maxValueAward");
            }
        }

        /// <summary> Конфигурированный тип Award </summary>
        public QAwardsType GetAwardsType
        {
            get { return QConvertEnum.StrToQAwardsType(type); }
        }

        /// <summary> Конфигурированное значение Award </summary>
        public int GetValue
        {
            get
            {
                int title = CoreMenu.userData.GetRaceInfo().title;
                // The integer division runs before the multiply. With minValue 100, maxValue 355
                // and title 4: 255 / 10 = 25, 25 * 4 + 100 = 200; title 10 gives 350, not 355. The
                // title is read from the current race on every call.
                return (maxValue - minValue) / 10 * title + minValue;
            }
        }
    }

    /// <summary>
    /// Описание квеста
    /// </summary>
    public class QuestDescription
    {
        public int idQuest;
        public string name;
        public int progress;
        public int taskCount;
        private QuestStatus _status;

        /// <summary> Выполнено / должно быть выполнено </summary>
        public string type;     // Выполнено / должно быть выполнено
        public int position;
        public string group;
        public List<QAwardsInfo> awards;

        public QuestDescription(Boomlagoon.JSON.JSONObject jsObj)
        {
            idQuest = (int)jsObj.GetNumber("questId");
            name = jsObj.GetString("name");
            progress = (int)jsObj.GetNumber("progressCount");
            taskCount = (int)jsObj.GetNumber("taskCount");
            // Assigned through the property, so a quest that arrives as Ready already raises
            // CarriedOut.
            Status = QConvertEnum.StrToQStatus(jsObj.GetString("status"));
            type = jsObj.GetString("type");
            position = (int)jsObj.GetNumber("position");
            group = jsObj.GetString("group");

            awards = new List<QAwardsInfo>();
            foreach (Boomlagoon.JSON.JSONValue jsAwards in jsObj.GetArray("awardsInfo"))
            {
                awards.Add(new QAwardsInfo(jsAwards.Obj));
            }
        }

        public QuestType GetQuestType
        {
        get { return QConvertEnum.StrToQType(group); }
        }

        /// <summary> Количество выполненных квестов и ожидающих получении награды </summary>
        public static int CarriedOut { get; private set; }
        /// <summary>
        /// CarriedOut is shared by all quests and changes only in this setter; building new
        /// descriptions adds to it without clearing it.
        /// </summary>
        public QuestStatus Status
        {
            get { return _status; }
            set
            {
                // A quest is counted once, when it turns Ready. Received
                // lowers the count only when the previous state was Ready.
                if (value == QuestStatus.Ready && _status != QuestStatus.Ready)
                {
                    CarriedOut++;
                }
                else if (value == QuestStatus.Received && _status == QuestStatus.Ready)
                {
                    CarriedOut--;
                }

                _status = value;
            }
        }

        /// <summary> Добавить прогресс - если прогресса достаточно то нужна награда TakeTheReward</summary>
        public void AddProgress(int addProgr)
        {
            // Ready and Received quests send nothing, so progress past the goal is not reported.
            if (Status == QuestStatus.New || Status == QuestStatus.InProgress)
            {
                Parametr idQ = new Parametr { Key = "questId", Value = idQuest.ToString() };
                Parametr prog = new Parametr { Key = "progress", Value = addProgr.ToString() };
                // Only the increment is sent; the local progress field is changed neither here nor
                // in the callback.
                RequestController.Send(RequestController.Request.SetQuestProgress, Callback_SetProgress, idQ, prog);
            }
        }

        private void Callback_SetProgress(string strJs)
        {
            Boomlagoon.JSON.JSONObject js = Boomlagoon.JSON.JSONObject.Parse(strJs);
            string msg = js.GetString("message");
            // The server's message text picks the new status. Any other message leaves the status
            // as it is, though the bottom bar still refreshes.
            if (msg == "Take the reward")
            {
                Status = QuestStatus.Ready;
            }
            else 
                if (msg == "Quest in progress")
            {
                Status = QuestStatus.InProgress;
            }

            UIManager.myAddress.UpdateBottom();
        }

        /// <summary> Завершить квест  ( Забрать награду ) </summary>
        public void Complete()
        {
            // Local only: no request is sent. A quest that was Ready lowers CarriedOut through the
            // setter.
            Status = QuestStatus.Received;

            UIManager.myAddress.UpdateBottom();
        }
    }
}
