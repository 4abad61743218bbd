/*
 * Reports castle-and-tower health and the final result of an online match to the server through
 * RequestController. Awake stores the instance and starts SenderHp. Start waits for NetServices
 * and subscribes GameOver to its loss event. Gameplay code registers two castles and four towers,
 * and SenderHp sends summed health only once all six are set. GameOver stops the sender, adjusts a
 * WinRate value in PlayerPrefs and sends the result. Both sending paths do nothing when
 * CrossSettings.RoomName is empty.
 */
using Assets._Scripts.All;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameStatusSenderToServer : MonoBehaviour
{
    public static GameStatusSenderToServer instance;
    Target castle_mine;
    Target castle_enemies;

    Target tower_mine_1, tower_mine_2;
    Target tower_enemies_1, tower_enemies_2;
    
    /// <summary>
    /// Shared between the SenderHp loop and GameOver. Clearing it ends the loop.
    /// </summary>
    bool isSenderActive;

    private void Awake()
    {
        instance = this;
        StartCoroutine(SenderHp());
    }

    void Start()
    {
        StartCoroutine(WaitNetService());
    }

    IEnumerator WaitNetService()
    {
        // NetServices may not exist yet at Start, so this polls once a second.
        while (NetServices.Instance == null)
        {
            yield return new WaitForSeconds(1);
        }
        NetServices.Instance.CommandLoose += GameOver;
    }

    public void SetCastleTarget(Target _target, int _command)
    {
        // Command 0 is the local side; any other value is the enemy.
        if (_command == 0)
        {
            castle_mine = _target;
        }
        else
        {
            castle_enemies = _target;
        }
    }

    public void SetTowerData(Target _target, int _command)
    {
        if (_command == 0)
        {
            // The first tower for a side fills slot 1 and later ones go to slot 2. A third
            // registration replaces the second.
            if (tower_mine_1 == null)
            {
                tower_mine_1 = _target;
            }
            else
            {
                tower_mine_2 = _target;
            }
        }
        else
        {
            if (tower_enemies_1 == null)
            {
                tower_enemies_1 = _target;
            }
            else
            {
                tower_enemies_2 = _target;
            }
        }
    }

    public void GameOver(byte _byte_command)
    {
        isSenderActive = false;

        if (string.IsNullOrEmpty(CrossSettings.RoomName))
        {
            return;
        }

        string playerStatus = "lose";
        string opponentStatus = "win";
        int winRate = PlayerPrefs.GetInt("WinRate", 1);
        // A win is when command 0 is reported and this client is not the main player, or command 1
        // is reported and it is.
        if ((_byte_command == 0 && !NetServices.Instance.IsMainPlayer) ||
            (_byte_command == 1 && NetServices.Instance.IsMainPlayer))
        {
            playerStatus = "win";
            opponentStatus = "lose";
            // The rate rises only after at least four recorded wins and is capped at 4: 3 becomes
            // 4, and 4 stays 4.
            if (PlayerPrefs.GetInt("Statistic_CountOfWins", 0) >= 4)
            {
                PlayerPrefs.SetInt("WinRate", Mathf.Min((winRate + 1),4));
            }
        }
        else
        {
            // A loss drops the rate by 1, or by 2 when it is already 1 or lower, with a floor of
            // -4: 2 becomes 1, 1 becomes -1, and -3 becomes -4. A missing WinRate counts as 1.
            int drop = 1;
            if (winRate <= 1)
            {
                drop = 2;
            }
            PlayerPrefs.SetInt("WinRate", Mathf.Max((winRate - drop), -4));
        }

        Parametr[] pr = new Parametr[3];
        pr[0] = new Parametr()
        {
            Key = "playerStatus",
            Value = playerStatus
        };

        pr[1] = new Parametr()
        {
            Key = "opponentStatus",
            Value = opponentStatus
        };

        pr[2] = new Parametr()
        {
            Key = "roomKey",
            Value = CrossSettings.RoomName
        };

        RequestController.Send(RequestController.Request.GameOver, null, pr);
    }

    IEnumerator SenderHp()
    {
        if (string.IsNullOrEmpty(CrossSettings.RoomName))
        {
            yield break;
        }
        // offlineMode is read once. An offline session never sends.
        bool isRealtime = !PhotonNetwork.offlineMode;
        isSenderActive = true;
        // The array is reused for every send.
        Parametr[] pr = new Parametr[3];
        while (isRealtime && isSenderActive)
        {
            yield return new WaitForSeconds(1);
            // GameOver may have run during the wait.
            if (isSenderActive == false)
            {
                break;
            }
            else if (castle_mine == null || castle_enemies == null)
            {
                continue;
            }
            else if (tower_mine_1 == null || tower_mine_2 == null || tower_enemies_1 == null || tower_enemies_2 == null)
            {
                continue;
            }
            pr[0] = new Parametr()
            {
                Key = "playerHp",
                Value = ((int)(castle_mine.Hp + tower_mine_1.Hp + tower_mine_2.Hp)).ToString()
            };

            pr[1] = new Parametr()
            {
                Key = "opponentHp",
                Value = ((int)(castle_enemies.Hp + tower_enemies_1.Hp + tower_enemies_2.Hp)).ToString()
            };

            pr[2] = new Parametr()
            {
                Key = "roomKey",
                Value = CrossSettings.RoomName
            };

            RequestController.Send(RequestController.Request.CastleHp, null, pr);
            // With the one-second wait at the top of the loop, sends come about every 11 seconds.
            yield return new WaitForSeconds(10);
        }
    }
}
