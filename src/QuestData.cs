/*
 * Builds the quest registry from the server's quest-list JSON, putting daily quests into one
 * QuestGroupBasic per QuestType, and publishes the latest instance in a static field. Game code
 * reports events through static methods (currency spent, chests opened, battle results, a finished
 * daily quest). Each of these forwards an amount to the matching group only if that group exists.
 * The static methods all go through _my, so a QuestData must be built first, which CoreMenu does
 * at the end of its loading chain.
 */
using System.Collections.Generic;

using UnityEngine;
using Boomlagoon.JSON;

using MainMenu.AdditionsToQuest;

public class QuestData
{
    /// <summary>
    /// The most recently built instance; a new QuestData replaces it.
    /// </summary>
    private static QuestData _my;

    public List<string> allNameGroup;
    private Dictionary<QuestType, QuestGroupBasic> dbQuest;


    public QuestData(string strJson)
    {
        allNameGroup = new List<string>();
        dbQuest = new Dictionary<QuestType, QuestGroupBasic>();

        JSONObject js = JSONObject.Parse(strJson);

        // Only the "daily" array is read. Without it the registry stays empty and every report is
        // ignored.
        if (js.ContainsKey("daily"))
        {
            AddQuestToGroup(js.GetArray("daily"));
        }
        // Initialization runs after all quests are added, so each group sees its full list.
        foreach (KeyValuePair<QuestType, QuestGroupBasic> grQst in dbQuest)
        {
            grQst.Value.Initialization();
        }


        _my = this;
    }

    private void AddQuestToGroup(JSONArray qstArray)
    {
        foreach (JSONValue jsQst in qstArray)
        {
            QuestDescription desc = new QuestDescription(jsQst.Obj);
            QuestType tp = desc.GetQuestType;
            if (tp == QuestType._unknown)
            {
                // A quest with an unknown group is skipped; the later quests in the array still load.
                continue;
            }

            // Keeps group names in first-seen order, each name once.
            if (!allNameGroup.Contains(desc.group))
            {
                allNameGroup.Add(desc.group);
            }


            if (!dbQuest.ContainsKey(tp))
            {
                dbQuest.Add(tp, NewQuestGroup(tp));
                dbQuest[tp].AddQuest(desc);
            }
            else
            {
                dbQuest[tp].AddQuest(desc);
            }
        }


    }

    private QuestGroupBasic NewQuestGroup(QuestType questType)
    {
        // WinInTime gets its own group class; every other type uses the basic group.
        if (questType == QuestType.WinInTime)
            return new QuestGroup_WinInTime();

        return new QuestGroupBasic(questType);
    }

    public List<QuestGroupBasic> GetAllGroupQuest()
    {
        var allGroups = new List<QuestGroupBasic>();
        foreach (KeyValuePair<QuestType, QuestGroupBasic> grQst in dbQuest)
        {
            allGroups.Add(grQst.Value);
        }

        return allGroups;
    }

    public QuestGroupBasic GetGroupQuest(string nameGroup)
    {
        QuestType tp = QConvertEnum.StrToQType(nameGroup);
        if (dbQuest.ContainsKey(tp))
        {
            return dbQuest[tp];
        }
        // An unknown name parses to _unknown, which is never a key, so it also ends here and
        // returns null.
        Debug.LogErrorFormat("GetGroupQuest: такой {0}  нету", nameGroup);
        return null;
    }

    private static bool ContainsQuest(QuestType questType)
    {

        // Dereferences _my, so any report made before a QuestData exists throws a
        // NullReferenceException.
        return _my.dbQuest.ContainsKey(questType);
    }

  

    // Обновление квестов =====================================
    public static int GetNewNotification()
    {
        int count = 0;

        // Вывод у которых после просмотра, идёт перемещение
        count += GroupNameSave.NowManyIsNew();   

        // Выводятся тут, которые ещё не забрали награду в текущем окне
        count += QuestDescription.CarriedOut;


        return count;
    }


    // Говорим, что потратили на магаз Монет
    public static void AddSpendGold(int spent)
    {
        QuestType tp = QuestType.UseGold;
        if (ContainsQuest(tp))
        {
            _my.dbQuest[tp].SetProgress(spent);
        }
    }
    /// <summary> Говорим, что потратили на магаз Амулетов </summary>
    public static void AddSpendTalisman(int spent)
    {
        QuestType tp = QuestType.UseTalisman;
        if (ContainsQuest(tp))
        {
            _my.dbQuest[tp].SetProgress(spent);
        }
    }
    /// <summary> Говорим, что потратили на магаз Кристалов </summary>
    public static void AddSpendCrystal(int spent)
    {
        QuestType tp = QuestType.UseCrystal;
        if (ContainsQuest(tp))
        {
            _my.dbQuest[tp].SetProgress(spent);
        }
    }


    /// <summary> Открыили сундук </summary>
    public static void OpenChest(string nameChest)
    {
        QuestType tp = QuestType._unknown;
        switch (nameChest)
        {
            // Only "Wood" and "Gold" count. Any other name stays _unknown, which AddQuestToGroup
            // never stores, so nothing is reported.
            case "Wood":
                tp = QuestType.OpenWoodChest;
                break;
            case "Gold":
                tp = QuestType.OpenGoldChest;
                break;
        }

        if (ContainsQuest(tp))
        {
            _my.dbQuest[tp].SetProgress(1);
        }
    }



    /// <summary>
    /// Конец боя
    /// </summary>
    /// <param name="timeSecondsBattle">длительность боя в секундах</param>
    /// <param name="whoHasWon">0 - ничья, 1 - вы выиграли 2 - противник</param>
    /// <param name="howManyBuildings">всего построек</param>
    public static void EndOfBattles(UserData.RaceType playerRace, UserData.RaceType enemyRace,int timeSecondsBattle ,byte whoHasWon, 
        int howManyBuildings)
    {
        if (ContainsQuest(QuestType.Builder))
        {
            _my.dbQuest[QuestType.Builder].SetProgress(howManyBuildings);
        }


        // Seconds become whole minutes by integer division (179 s gives 2) before WarTimer and
        // WinInTime see them.
        timeSecondsBattle /= 60;
        // WarTimer counts battle minutes for every outcome, not only for wins.
        if (ContainsQuest(QuestType.WarTimer))
        {
            _my.dbQuest[QuestType.WarTimer].SetProgress(timeSecondsBattle);
        }

        // Only whoHasWon 1 reaches the win quests; a draw (0) or a loss (2) stops here.
        if (whoHasWon == 1)
        {
            QuestType typeRaceBattle = QuestType._unknown;
            // An Undead opponent leaves _unknown, so no per-race win is counted.
            switch (enemyRace)
            {
                case UserData.RaceType.Human:
                    typeRaceBattle = QuestType.WinVsHuman;
                    break;
                case UserData.RaceType.Nature:
                    typeRaceBattle = QuestType.WinVsNatures;
                    break;
                case UserData.RaceType.Naga:
                    typeRaceBattle = QuestType.WinVsNaga;
                    break;
            }

            if (ContainsQuest(typeRaceBattle))
            {
                _my.dbQuest[typeRaceBattle].SetProgress(1);
            }



            if (ContainsQuest(QuestType.WinInTime))
            {
                _my.dbQuest[QuestType.WinInTime].SetProgress(timeSecondsBattle);
            }

            if (ContainsQuest(QuestType.WinBattleCounts))
            {
                _my.dbQuest[QuestType.WinBattleCounts].SetProgress(1);
            }

            if (ContainsQuest(QuestType.WinThreeRaces))
            {
                _my.dbQuest[QuestType.WinThreeRaces].SetProgress(1);
            }

            if (ContainsQuest(QuestType.WinInRow))
            {
                _my.dbQuest[QuestType.WinInRow].SetProgress(1);
            }


        }

    }
    // зависящее квесты - Завершение
    /// <summary>
    /// Завершение Ежедневного квеста
    /// </summary>
    public static void FinishDailyQuest()
    {
        QuestType tp = QuestType.FinishDailyQuest;
        if (ContainsQuest(tp))
        {
            _my.dbQuest[tp].SetProgress(1);
        }
    }



    /// <summary> Выиграно боёв </summary>
    public static void SetWinBattles()
    {}


}
