/*
 * Sends game server requests and hands the response text to a callback. Send maps a Request to a
 * server path, appends the parameters as an RSA-encrypted JSON query value that always includes
 * the device id, and runs a WWW coroutine on a hidden persistent Helper object. On a network error
 * it logs, shows an Android dialog and reloads scene 0 when the dialog closes, without calling the
 * callback. Other classes also start their coroutines on Helper.
 */
using System;
using Assets.RSA;
using Boomlagoon.JSON;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

static class RequestController
{
    /// <summary>
    /// Доступные запросы
    /// </summary>
    public enum Request
    {
        /// <summary>
        /// Each value maps to a path in RequestToString; some pairs share a path.
        /// </summary>
        PlayerInit,
        QueueAdd,
        WaitQueue,
        CastleHp,
        ConnectBot,
        GameOver,
        GetChest,
        checkTimeAward,
        GetRewardFromChestByTime,
        GetRewardFromChestByCrystal,
        GetRaceUnits,
        SetRace,
        UpgradeUnit,
        GetAward,
        GetAllChest,
        GetAwardByCrystals,
        GetShopInfo,
        ShopBuy,
        GetListQuest,
        SetQuestProgress,
        GetAwardQuest,
    }


    // Адресс основного сервера
    private const string Host = "http://game-api.example//api/leprica";

 
    /// <summary>
    /// MonoBeh для запуск корутины из статического класа
    /// </summary>
    public static MonoBehaviour Helper;

    /// <summary>
    /// Runs before the class is first used and creates Helper only if none exists;
    /// DontDestroyOnLoad keeps it, and coroutines running on it, alive across scene loads such as
    /// the reload after an error.
    /// </summary>
    static RequestController()
    {
        if (Helper)
        {
            return; //Если вспомогалочка уже есть, делать не чего
        }

        Helper = new GameObject("Helper_RequestController").AddComponent<Help>();
        UnityEngine.Object.DontDestroyOnLoad(Helper.gameObject);
    }

    /// <summary>
    /// Идентификатор устройства
    /// </summary>
    public static string DeviceId
    {
        // Reads the Android secure android_id through Unity's Java bridge on every access, so it
        // depends on the Android player classes being present.
        get
        {
            AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = actClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = activity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            return secure.CallStatic<string>("getString", contentResolver, "android_id");
        }
    }

    /// <summary>
    /// Отправить запрос
    /// </summary>
    /// <param name="reqestType">Тип запроса</param>
    /// <param name="callback">Функция обработчика ответа</param>
    /// <param name="parametrs">Параметры</param>
    public static void Send(Request reqestType, Action<string> callback, params Parametr[] parametrs)
    {
        Send(RequestToString(reqestType), callback, parametrs);
    }

    /// <summary>
    /// Отправить запрос
    /// </summary>
    /// <param name="reqest">Тип запроса</param>
    /// <param name="callback">Функция обработчика ответа</param>
    /// <param name="parametrs">Параметры</param>
    public static void Send(string reqest, Action<string> callback, params Parametr[] parametrs)
    {
        // The final URL is Host, then the path, then "?crypt=" and the encrypted JSON; PlayerInit
        // with no parameters sends only the device id.
        reqest = Host + reqest; // Сборка команды
        reqest += ParametrsJsonBuilder(parametrs); // Конвертация параметров в json           
        Helper.StartCoroutine(Send(reqest, callback)); // Отправлям
    }

    /// <summary>
    /// Сама корутина
    /// </summary>
    /// <param name="request">Команда и параметры</param>
    /// <param name="callback"> Функция обработчика ответа</param>
    static IEnumerator Send(string request, Action<string> callback)
    {
        // Help counts the request URL before the wait and the response text after it.
        var www = new WWW(request);
        ((Help)Helper).AddByteData(request);
        yield return www;

        // On error the callback is never called, so the caller gets no result; closing the dialog
        // reloads the first scene.
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError(www.error);

            var show = AndroidMessage.Create(Localizer.GetTextLocalize("www_error_title"), Localizer.GetTextLocalize("www_error_message"), "Ok", AndroidDialogTheme.Holo);
            show.ActionComplete += Dialog_ActionComplete;
            yield break;
        }

        var response = www.text;
        ((Help)Helper).AddByteData(response);
        // A null callback is allowed; the response is then dropped.
        if (callback != null) callback(response);
    }

    private static void Dialog_ActionComplete(AndroidDialogResult obj)
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Параметры в формат Json
    /// </summary>
    /// <param name="parametrs"></param>
    /// <returns></returns>
    private static string ParametrsJsonBuilder(Parametr[] parametrs)
    {
        // deviceId is added before the parameters, and each parameter value is sent as a JSON
        // string.
        var result = new JSONObject { { "deviceId", new JSONValue(DeviceId) } };

        foreach (var p in parametrs)
        {
            result.Add(p.Key, new JSONValue(p.Value));
        }

        // The whole JSON text is encrypted by RsaManager.Instance and the result becomes the crypt
        // query value.
        var crypt = RsaManager.Instance.Encrypt(result.ToString());
        return string.Format("?crypt={0}", crypt);
    }
    
    /// <summary>
    /// Команда в строку
    /// </summary>
    /// <param name="reqestType">Тип команда</param>
    /// <returns>Строка пути к команде</returns>
    private static string RequestToString(Request reqestType)
    {
        switch (reqestType)
        {
            case Request.PlayerInit:      return "/actions/player-init";
            case Request.SetRace:         return "/actions/set-race";

            case Request.QueueAdd:        return "/battle/add-turn";
            case Request.WaitQueue:       return "/battle/wait-battle";
            case Request.CastleHp:        return "/battle/save-hp";
            case Request.ConnectBot:      return "/battle/connect-bot";
            case Request.GameOver:        return "/battle/save-status-battle";

            case Request.GetChest:                   return "/awards/get-chest";
            case Request.checkTimeAward:             return "/awards/check-time-award";

            // Chest reward by time and the general award request go to the same path, as do the
            // two crystal variants below.
            case Request.GetRewardFromChestByTime:  return "/awards/get-award";
            case Request.GetAward:                  return "/awards/get-award";
            
            case Request.GetRewardFromChestByCrystal:   return "/awards/get-award-by-crystals";
            case Request.GetAwardByCrystals:            return "/awards/get-award-by-crystals";

            case Request.GetRaceUnits:      return "/actions/get-race-units";
            case Request.UpgradeUnit:       return "/actions/upgrade-unit";

            case Request.GetAllChest:         return "/awards/get-all-chests";

            case Request.GetShopInfo:        return "/shop/get-shop-info";
            case Request.ShopBuy:            return "/shop/buy";


            case Request.GetListQuest:         return "/quest/get-list";
            case Request.SetQuestProgress:     return "/quest/change-attainment";
            case Request.GetAwardQuest:        return "/quest/get-award";

            // An enum value without a case here throws, so a new Request needs its path added.
            default: throw new ArgumentOutOfRangeException("reqestType", reqestType, null);
        }
    }

    // Вспомогалочка 
    private class Help : MonoBehaviour
    {
        int allByte;

        public Help()
        {

        }

        public void AddByteData(string text)
        {
            // Counts UTF-16 bytes, two per char, so a 10-char string adds 20.
            allByte += System.Text.Encoding.Unicode.GetByteCount(text);
        }

        void OnApplicationQuit()
        {
        }
    }
}
