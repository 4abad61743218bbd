// Stands in for the game's HTTP server: the catalogue read from data.json and each device's state,
// kept in memory for the run.
using System.Text.Json;

namespace GameServer;

record Catalog(Start Start, int ExperiencePerLevel, int RankPerTitle, int Titles, Battle Battle,
    int[] LevelsPerColor, UnitDef[] Units, ChestDef[] Chests, GoldDef[] Golds, CrystalDef[] Crystals, QuestDef[] Quests)
{
    public static Catalog Load(string path) =>
        JsonSerializer.Deserialize<Catalog>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))!;
}

record Start(int Golds, int Crystals, int Talismans, int RaceId, string[] Chests);
record Battle(int WinRank, int LoseRank, int WinGolds, int LoseGolds, string[] WinChests);
/// <summary>A unit of a race; Name is the key of its UnitData in the game's UnitsDatabase of that race.</summary>
record UnitDef(int UnitId, int RaceId, string Name, int Gold, int Talismans, bool Active);
record ChestDef(int Id, string Name, int Seconds, int Crystals, int[] Golds, int[] Talismans, int[] Experience,
    int Cards, int PriceGolds, int PriceCrystals);
record GoldDef(int Id, int RewardGolds, int PriceCrystals);
record CrystalDef(int Id, int RewardCrystals);
/// <summary>Group is the name of the game's QuestType that the quest counts.</summary>
record QuestDef(int QuestId, string Name, string Group, int TaskCount, AwardDef[] Awards);
record AwardDef(string TypeAward, int Min, int Max);

class Device(string id)
{
    public string Id = id;
    public string Name = "Player " + id[..Math.Min(4, id.Length)];
    public int Golds, Crystals, Talismans, Experience, RaceId, Wins;
    public Dictionary<int, int> Ranks = new();
    public Dictionary<int, UnitState> Units = new();
    public List<Chest> Chests = new();
    public Dictionary<int, QuestState> Quests = new();
}

class UnitState(UnitDef def)
{
    public UnitDef Def = def;
    public int Lvl = 1, Color;
    public bool Active = def.Active;
}

class Chest(ChestDef def, int title)
{
    public ChestDef Def = def;
    public int Title = title;
    public string HashKey = Guid.NewGuid().ToString("N");
    public string Status = "new";
    public DateTime UnlockedAt;
}

class QuestState(QuestDef def)
{
    public QuestDef Def = def;
    public int Progress;
    public string Status = "new";
}

/// <summary>A match: its devices with the race each plays, then each one's result and castle health.</summary>
class Room
{
    public string Key = Guid.NewGuid().ToString("N");
    public Dictionary<string, int> Races = new();
    public Dictionary<string, string> Results = new();
    public Dictionary<string, int> Hp = new();
    public HashSet<string> Rewarded = new();
}

/// <summary>A device's place in the match queue.</summary>
class Turn(Device device, int raceId)
{
    public string Key = Guid.NewGuid().ToString("N");
    public Device Device = device;
    public int RaceId = raceId;
    public DateTime Seen = DateTime.UtcNow;
    public Room? Room;
    public bool IsServer;
}
