// Stands in for the game's HTTP server: each request of the game's RequestController, answered from
// the device's state with the JSON fields that the game's callback reads.
using System.Text.Json.Nodes;

namespace GameServer;

class Api
{
    static readonly string[] ColorNames = { "White", "Green", "Blue", "Purple", "Orange", "Red" };
    // A turn that is not polled for this long has left the queue (the game's Stop tells no one).
    static readonly TimeSpan TurnTimeout = TimeSpan.FromSeconds(10);

    readonly Catalog catalog;
    readonly Dictionary<string, Func<Device, Dictionary<string, string>, JsonNode>> requests;
    readonly Dictionary<string, Device> devices = new();
    readonly Dictionary<string, Room> rooms = new();
    readonly Dictionary<string, Turn> turns = new();

    public Api(Catalog catalog)
    {
        this.catalog = catalog;
        requests = new()
        {
            ["actions/player-init"] = (d, p) => PlayerInit(d),
            ["actions/set-race"] = SetRace,
            ["actions/get-race-units"] = (d, p) => RaceUnits(d, int.Parse(p["raceId"])),
            ["actions/upgrade-unit"] = UpgradeUnit,
            ["awards/get-all-chests"] = (d, p) => new JsonArray(d.Chests.Select(c => new JsonObject { ["chestInfo"] = ChestInfo(c) }).ToArray()),
            ["awards/check-time-award"] = (d, p) => FindChest(d, p) is { } c ? new JsonObject { ["chestInfo"] = ChestInfo(c) } : Message("No such chest"),
            ["awards/get-award"] = GetAward,
            ["awards/get-award-by-crystals"] = GetAwardByCrystals,
            ["awards/get-chest"] = GetChest,
            ["battle/connect-bot"] = ConnectBot,
            ["battle/add-turn"] = QueueAdd,
            ["battle/wait-battle"] = WaitQueue,
            ["battle/save-hp"] = CastleHp,
            ["battle/save-status-battle"] = GameOver,
            ["shop/get-shop-info"] = (d, p) => ShopInfo(d),
            ["shop/buy"] = ShopBuy,
            ["quest/get-list"] = (d, p) => new JsonObject { ["daily"] = new JsonArray(d.Quests.Values.Select(QuestInfo).ToArray()) },
            ["quest/change-attainment"] = SetQuestProgress,
            ["quest/get-award"] = GetAwardQuest,
        };
    }

    /// <summary>
    /// Answers the request of that name: 404 for an unknown name, 403 for a device that has not
    /// sent player-init, 400 for a missing or malformed parameter.
    /// </summary>
    public (int Status, string Body) Answer(string name, Dictionary<string, string> parameters)
    {
        if (!requests.TryGetValue(name, out var request))
            return (404, "Unknown request");
        lock (devices)
        {
            if (!parameters.TryGetValue("deviceId", out var id))
                return (400, "No deviceId");
            if (!devices.TryGetValue(id, out var device))
            {
                if (name != "actions/player-init")
                    return (403, "Unknown device");
                devices[id] = device = NewDevice(id);
            }
            try
            {
                return (200, request(device, parameters).ToJsonString());
            }
            catch (Exception e) when (e is KeyNotFoundException or FormatException or OverflowException)
            {
                return (400, "Bad parameters");
            }
        }
    }

    Device NewDevice(string id)
    {
        var d = new Device(id)
        {
            Golds = catalog.Start.Golds, Crystals = catalog.Start.Crystals, Talismans = catalog.Start.Talismans,
            RaceId = catalog.Start.RaceId,
        };
        foreach (var unit in catalog.Units)
        {
            d.Units[unit.UnitId] = new UnitState(unit);
            d.Ranks[unit.RaceId] = 0;
        }
        foreach (var name in catalog.Start.Chests)
            d.Chests.Add(new Chest(catalog.Chests.First(c => c.Name == name), 0));
        foreach (var quest in catalog.Quests)
            d.Quests[quest.QuestId] = new QuestState(quest);
        return d;
    }

    static JsonObject Message(string text) => new() { ["message"] = text };

    #region Player, races and units

    JsonObject PlayerInit(Device d) => new()
    {
        ["playerInfo"] = PlayerInfo(d),
        ["playerUnits"] = new JsonArray(d.Units.Values.Select(UnitInfo).ToArray()),
        ["playerRaces"] = new JsonArray(d.Ranks.Keys.Select(r => RaceInfo(d, r)).ToArray()),
    };

    /// <summary>Level L spans ExperiencePerLevel * L points; nextLvlExperience is that span.</summary>
    JsonObject PlayerInfo(Device d)
    {
        int lvl = 1, min = 0;
        while (d.Experience >= min + catalog.ExperiencePerLevel * lvl)
            min += catalog.ExperiencePerLevel * lvl++;
        return new()
        {
            ["name"] = d.Name, ["avatarId"] = 0, ["lvl"] = lvl, ["experience"] = d.Experience,
            ["minLvlExperience"] = min, ["nextLvlExperience"] = catalog.ExperiencePerLevel * lvl,
            ["talismans"] = d.Talismans, ["crystals"] = d.Crystals, ["golds"] = d.Golds, ["raceId"] = d.RaceId,
        };
    }

    int Title(Device d, int raceId) => Math.Min(d.Ranks[raceId] / catalog.RankPerTitle, catalog.Titles - 1);

    /// <summary>A title every RankPerTitle points of rank; nextTitleRank is that span.</summary>
    JsonObject RaceInfo(Device d, int raceId) => new()
    {
        ["raceId"] = raceId, ["title"] = Title(d, raceId), ["rank"] = d.Ranks[raceId],
        ["minTitleRank"] = Title(d, raceId) * catalog.RankPerTitle, ["nextTitleRank"] = catalog.RankPerTitle,
    };

    /// <summary>Costs grow with the game level: the levels of the colours below, plus lvl.</summary>
    (int Gold, int Talismans) UpgradeCost(UnitState u)
    {
        var gameLevel = catalog.LevelsPerColor.Take(u.Color).Sum() + u.Lvl;
        return (u.Def.Gold * gameLevel, u.Def.Talismans * gameLevel);
    }

    JsonObject UnitInfo(UnitState u) => new()
    {
        ["unitId"] = u.Def.UnitId, ["name"] = u.Def.Name, ["raceId"] = u.Def.RaceId, ["lvl"] = u.Lvl,
        ["color"] = ColorNames[u.Color], ["talismanToNextLvl"] = UpgradeCost(u).Talismans,
        ["goldToNextLvl"] = UpgradeCost(u).Gold, ["lvlToNextColor"] = catalog.LevelsPerColor[u.Color],
        ["active"] = u.Active ? 1 : 0,
    };

    JsonArray RaceUnits(Device d, int raceId) =>
        new(d.Units.Values.Where(u => u.Def.RaceId == raceId).Select(UnitInfo).ToArray());

    JsonNode SetRace(Device d, Dictionary<string, string> p)
    {
        var race = int.Parse(p["raceId"]);
        if (!d.Ranks.ContainsKey(race))
            return Message("No such race");
        d.RaceId = race;
        return new JsonObject { ["playerInfo"] = PlayerInfo(d) };
    }

    /// <summary>Takes the cost and raises the level; past the colour's last level comes the next colour.</summary>
    JsonNode UpgradeUnit(Device d, Dictionary<string, string> p)
    {
        if (!d.Units.TryGetValue(int.Parse(p["unitId"]), out var u) || !u.Active)
            return Message("No such unit");
        var top = ColorNames.Length - 1;
        if (u.Color == top && u.Lvl == catalog.LevelsPerColor[top])
            return Message("The unit is at its top level");
        var cost = UpgradeCost(u);
        if (d.Golds < cost.Gold || d.Talismans < cost.Talismans)
            return Message("Not enough golds or talismans");
        d.Golds -= cost.Gold;
        d.Talismans -= cost.Talismans;
        if (u.Lvl < catalog.LevelsPerColor[u.Color])
            u.Lvl++;
        else
            (u.Color, u.Lvl) = (u.Color + 1, 1);
        return new JsonObject { ["playerInfo"] = PlayerInfo(d), ["unitInfo"] = UnitInfo(u) };
    }

    #endregion

    #region Chests

    /// <summary>A waiting chest whose time is up becomes ready.</summary>
    static int SecondsLeft(Chest c)
    {
        if (c.Status == "wait" && DateTime.UtcNow >= c.UnlockedAt.AddSeconds(c.Def.Seconds))
            c.Status = "ready";
        return c.Status switch
        {
            "new" => c.Def.Seconds,
            "wait" => (int)Math.Ceiling((c.UnlockedAt.AddSeconds(c.Def.Seconds) - DateTime.UtcNow).TotalSeconds),
            _ => 0,
        };
    }

    /// <summary>The opening price falls with the time left, as the game's InfoChest counts it.</summary>
    static int OpenCost(Chest c) => (int)Math.Ceiling(c.Def.Crystals * (double)SecondsLeft(c) / c.Def.Seconds);

    static string Range(int[] r) => r[0] == r[1] ? r[0].ToString() : $"{r[0]}-{r[1]}";

    static JsonObject ChestInfo(Chest c)
    {
        var left = SecondsLeft(c);
        return new()
        {
            ["chestName"] = c.Def.Name, ["status"] = c.Status, ["hashKey"] = c.HashKey, ["title"] = c.Title,
            ["crystals"] = OpenCost(c), ["leftTime"] = left,
            ["chanceInfo"] = new JsonObject
            {
                ["talismans"] = Range(c.Def.Talismans), ["golds"] = Range(c.Def.Golds),
                ["experience"] = Range(c.Def.Experience), ["cardUnit"] = c.Def.Cards.ToString(),
            },
        };
    }

    static Chest? FindChest(Device d, Dictionary<string, string> p) => d.Chests.Find(c => c.HashKey == p["hashKey"]);

    /// <summary>Unlocks a new chest (one at a time), or opens a ready one.</summary>
    JsonNode GetAward(Device d, Dictionary<string, string> p)
    {
        var chest = FindChest(d, p);
        if (chest == null)
            return Message("No such chest");
        SecondsLeft(chest);
        if (chest.Status == "new")
        {
            if (d.Chests.Any(c => c != chest && SecondsLeft(c) > 0 && c.Status == "wait"))
                return Message("Another chest is opening");
            chest.Status = "wait";
            chest.UnlockedAt = DateTime.UtcNow;
            return new JsonObject { ["chestInfo"] = ChestInfo(chest) };
        }
        return chest.Status == "ready" ? Open(d, chest) : Message("The chest is not ready");
    }

    JsonNode GetAwardByCrystals(Device d, Dictionary<string, string> p)
    {
        var chest = FindChest(d, p);
        if (chest == null)
            return Message("No such chest");
        var cost = OpenCost(chest);
        if (d.Crystals < cost)
            return Message("Not enough crystals");
        d.Crystals -= cost;
        return Open(d, chest);
    }

    JsonObject Open(Device d, Chest chest)
    {
        d.Chests.Remove(chest);
        var awards = Awards(d, chest.Def);
        return new JsonObject { ["playerInfo"] = PlayerInfo(d), ["name"] = chest.Def.Name, ["awards"] = awards };
    }

    /// <summary>Credits a chest's contents; each card unlocks a locked unit of the player's race.</summary>
    static JsonObject Awards(Device d, ChestDef def)
    {
        int golds = Random.Shared.Next(def.Golds[0], def.Golds[1] + 1);
        int talismans = Random.Shared.Next(def.Talismans[0], def.Talismans[1] + 1);
        int experience = Random.Shared.Next(def.Experience[0], def.Experience[1] + 1);
        d.Golds += golds;
        d.Talismans += talismans;
        d.Experience += experience;
        var units = new JsonArray();
        foreach (var u in d.Units.Values.Where(u => u.Def.RaceId == d.RaceId && !u.Active).Take(def.Cards).ToList())
        {
            u.Active = true;
            units.Add(new JsonObject { ["unitName"] = u.Def.Name, ["unitRaceId"] = u.Def.RaceId, ["color"] = ColorNames[u.Color] });
        }
        return new JsonObject { ["golds"] = golds, ["talismans"] = talismans, ["experience"] = experience, ["units"] = units };
    }

    #endregion

    #region Battle

    Room NewRoom(params Turn[] players)
    {
        var room = new Room();
        foreach (var t in players)
            room.Races[t.Device.Id] = t.RaceId;
        rooms[room.Key] = room;
        return room;
    }

    JsonNode ConnectBot(Device d, Dictionary<string, string> p) =>
        new JsonObject { ["roomKey"] = NewRoom(new Turn(d, d.RaceId)).Key };

    JsonNode QueueAdd(Device d, Dictionary<string, string> p)
    {
        foreach (var old in turns.Values.Where(t => t.Device == d && t.Room == null).ToList())
            turns.Remove(old.Key);
        var turn = new Turn(d, int.Parse(p["raceId"]));
        turns[turn.Key] = turn;
        return new JsonObject { ["turnKey"] = turn.Key };
    }

    /// <summary>
    /// Pairs the turn with the one that has waited longest; that one creates the match's room
    /// (isServer). A turn the server does not know is told "break", so the game queues again.
    /// </summary>
    JsonNode WaitQueue(Device d, Dictionary<string, string> p)
    {
        if (!turns.TryGetValue(p["turnKey"], out var turn) || turn.Device != d)
            return new JsonObject { ["status"] = "break" };
        turn.Seen = DateTime.UtcNow;
        if (turn.Room == null)
        {
            foreach (var gone in turns.Values.Where(t => t.Room == null && DateTime.UtcNow - t.Seen > TurnTimeout).ToList())
                turns.Remove(gone.Key);
            var other = turns.Values.FirstOrDefault(t => t.Room == null && t.Device != d);
            if (other == null)
                return new JsonObject { ["status"] = "wait" };
            turn.Room = other.Room = NewRoom(other, turn);
            other.IsServer = true;
        }
        var opponent = turns.Values.First(t => t.Room == turn.Room && t != turn);
        var o = opponent.Device;
        return new JsonObject
        {
            ["status"] = "ready", ["room"] = turn.Room.Key, ["isServer"] = turn.IsServer,
            ["opponentName"] = o.Name, ["opponentRaceId"] = opponent.RaceId,
            ["opponentTitle"] = Title(o, opponent.RaceId), ["opponentRank"] = o.Ranks[opponent.RaceId],
            ["opponentUnits"] = new JsonArray(o.Units.Values.Where(u => u.Def.RaceId == opponent.RaceId && u.Active)
                .Select(u => new JsonObject { ["unit_id"] = u.Def.UnitId, ["lvl"] = u.Lvl, ["color"] = ColorNames[u.Color] }).ToArray()),
        };
    }

    Room? PlayersRoom(Device d, Dictionary<string, string> p) =>
        rooms.TryGetValue(p["roomKey"], out var room) && room.Races.ContainsKey(d.Id) ? room : null;

    JsonNode CastleHp(Device d, Dictionary<string, string> p)
    {
        var room = PlayersRoom(d, p);
        if (room == null)
            return Message("No such battle");
        room.Hp[d.Id] = int.Parse(p["playerHp"]);
        return new JsonObject { ["playerHp"] = room.Hp[d.Id] };
    }

    /// <summary>Records the player's result, and the opponent's if the opponent has not reported it.</summary>
    JsonNode GameOver(Device d, Dictionary<string, string> p)
    {
        var room = PlayersRoom(d, p);
        if (room == null)
            return Message("No such battle");
        room.Results.TryAdd(d.Id, p["playerStatus"]);
        foreach (var other in room.Races.Keys.Where(id => id != d.Id))
            room.Results.TryAdd(other, p["opponentStatus"]);
        return new JsonObject { ["playerStatus"] = room.Results[d.Id] };
    }

    /// <summary>
    /// Rewards a recorded result once: rank and golds, and for a win the next chest of WinChests while
    /// a slot is free (status "limit" when all four are taken). rank and golds in the answer are the changes.
    /// </summary>
    JsonNode GetChest(Device d, Dictionary<string, string> p)
    {
        var room = PlayersRoom(d, p);
        if (room == null || !room.Results.TryGetValue(d.Id, out var result) || !room.Rewarded.Add(d.Id))
            return Message("No battle result to reward");
        var race = room.Races[d.Id];
        var win = result == "win";
        var battle = catalog.Battle;
        var rank = win ? battle.WinRank : -Math.Min(battle.LoseRank, d.Ranks[race]);
        var golds = win ? battle.WinGolds : battle.LoseGolds;
        d.Ranks[race] += rank;
        d.Golds += golds;
        var answer = new JsonObject { ["rank"] = rank, ["golds"] = golds };
        if (win)
        {
            d.Wins++;
            var def = catalog.Chests.First(c => c.Name == battle.WinChests[(d.Wins - 1) % battle.WinChests.Length]);
            if (d.Chests.Count < 4)
            {
                var chest = new Chest(def, Title(d, race));
                d.Chests.Add(chest);
                answer["chestInfo"] = ChestInfo(chest);
            }
            else
                answer["chestInfo"] = new JsonObject { ["chestName"] = def.Name, ["status"] = "limit" };
        }
        answer["playerInfo"] = PlayerInfo(d);
        answer["raceInfo"] = RaceInfo(d, race);
        return answer;
    }

    #endregion

    #region Shop

    JsonObject ShopInfo(Device d) => new()
    {
        ["counter"] = 0, // the count of credited crystal purchases: none is credited
        ["chests"] = new JsonArray(catalog.Chests.Select((c, i) => new JsonObject
        {
            ["id"] = c.Id, ["position"] = i + 1, ["name"] = c.Name, ["golds"] = c.PriceGolds,
            ["crystals"] = c.PriceCrystals, ["isFree"] = c.PriceGolds == 0 && c.PriceCrystals == 0,
            ["awardsInfo"] = new JsonArray(
                new JsonObject { ["typeAward"] = "golds", ["minValue"] = c.Golds[0], ["maxValue"] = c.Golds[1] },
                new JsonObject { ["typeAward"] = "talismans", ["minValue"] = c.Talismans[0], ["maxValue"] = c.Talismans[1] },
                new JsonObject { ["typeAward"] = "experience", ["minValue"] = c.Experience[0], ["maxValue"] = c.Experience[1] }),
        }).ToArray()),
        ["golds"] = new JsonArray(catalog.Golds.Select((g, i) => new JsonObject
            { ["id"] = g.Id, ["position"] = i + 1, ["rewardGolds"] = g.RewardGolds, ["priceCrystals"] = g.PriceCrystals }).ToArray()),
        ["crystals"] = new JsonArray(catalog.Crystals.Select((c, i) => new JsonObject
            { ["id"] = c.Id, ["position"] = i + 1, ["rewardCrystals"] = c.RewardCrystals }).ToArray()),
    };

    /// <summary>
    /// Takes the price and gives the product: a bought chest opens at once. Crystals are credited only
    /// for a payment the store has confirmed, and the store here confirms none.
    /// </summary>
    JsonNode ShopBuy(Device d, Dictionary<string, string> p)
    {
        var id = int.Parse(p["productId"]);
        switch (p["type"])
        {
            case "chest" when catalog.Chests.FirstOrDefault(c => c.Id == id) is { } chest:
                if (d.Golds < chest.PriceGolds || d.Crystals < chest.PriceCrystals)
                    return Message("Not enough golds or crystals");
                d.Golds -= chest.PriceGolds;
                d.Crystals -= chest.PriceCrystals;
                var awards = Awards(d, chest);
                return new JsonObject { ["name"] = chest.Name, ["awards"] = awards, ["playerInfo"] = PlayerInfo(d) };
            case "golds" when catalog.Golds.FirstOrDefault(g => g.Id == id) is { } gold:
                if (d.Crystals < gold.PriceCrystals)
                    return Message("Not enough crystals");
                d.Crystals -= gold.PriceCrystals;
                d.Golds += gold.RewardGolds;
                return new JsonObject { ["playerInfo"] = PlayerInfo(d) };
            case "crystals":
                return Message("The store has confirmed no payment");
            default:
                return Message("No such product");
        }
    }

    #endregion

    #region Quests

    static JsonObject QuestInfo(QuestState q, int position) => new()
    {
        ["questId"] = q.Def.QuestId, ["name"] = q.Def.Name, ["progressCount"] = q.Progress,
        ["taskCount"] = q.Def.TaskCount, ["status"] = q.Status, ["type"] = "daily", ["position"] = position + 1,
        ["group"] = q.Def.Group,
        ["awardsInfo"] = new JsonArray(q.Def.Awards.Select(a => new JsonObject
            { ["typeAward"] = a.TypeAward, ["minValueAward"] = a.Min, ["maxValueAward"] = a.Max }).ToArray()),
    };

    /// <summary>Adds progress; at the task count the quest is ready, and its answer says so.</summary>
    JsonNode SetQuestProgress(Device d, Dictionary<string, string> p)
    {
        if (!d.Quests.TryGetValue(int.Parse(p["questId"]), out var q))
            return Message("No such quest");
        if (q.Status is "new" or "in_progress")
        {
            q.Progress = Math.Min(q.Progress + int.Parse(p["progress"]), q.Def.TaskCount);
            q.Status = q.Progress >= q.Def.TaskCount ? "ready" : "in_progress";
        }
        return Message(q.Status switch { "ready" => "Take the reward", "received" => "Quest completed", _ => "Quest in progress" });
    }

    /// <summary>Credits a ready quest once, each award valued as the game shows it for the race's title.</summary>
    JsonNode GetAwardQuest(Device d, Dictionary<string, string> p)
    {
        if (!d.Quests.TryGetValue(int.Parse(p["questId"]), out var q) || q.Status != "ready")
            return Message("No reward to take");
        q.Status = "received";
        var title = Title(d, d.RaceId);
        foreach (var a in q.Def.Awards)
        {
            var value = (a.Max - a.Min) / 10 * title + a.Min;
            switch (a.TypeAward)
            {
                case "golds": d.Golds += value; break;
                case "talismans": d.Talismans += value; break;
                case "crystals": d.Crystals += value; break;
            }
        }
        return new JsonObject { ["playerInfo"] = PlayerInfo(d) };
    }

    #endregion
}
