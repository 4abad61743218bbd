// The battle scenes as the scene files would hold them: 1 (against the bot, offline), 2 (online, over Photon),
// the restart path's "ForRestart" and "Test", and 5, the tutorial (TutorialBot.cs). The game's controller, network
// service, economy, build place, camera, effect pool, audio and bot sit under "Game"; the screen ("UI") holds the
// HUD, the spell and build buttons, the build panel with its cards, the unit info, the settings and the result panels.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.All;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Data;
using Assets._Scripts.Game;
using Assets._Scripts.Game.ControllComponents;
using Assets._Scripts.Game.GameControll;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
using Assets._Scripts.Game.HexPathfinding;
using Assets._Scripts.Game.OfflineMod;
using Assets._Scripts.Game.Ui;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Builder;
using static Example.Scenery;
using GameController = Assets._Scripts.Game.GameController;
using Random = UnityEngine.Random;

namespace Example
{
    internal static class BattleScenes
    {
        // The camera looks down the same way as the game's bars and progress (60° pitch, yaw -135); it slides
        // along its right-hand axis from the player's base (minPos) to the opponent's (maxPos).
        static readonly Quaternion CameraRotation = Quaternion.Euler(50, -135, 0);
        static readonly Vector3 MinPos = new Vector3(128, 22, 90), MaxPos = new Vector3(72, 22, 146);

        internal static void Register()
        {
            BattleAssets.Register();
            TutorialBot.Register();
            UnitsCommand.Add();
            EffectsCommand.Add();
            DragCommand.Add();
            ScreenCommands.Add();
            UnityStandIn.Engine.RegisterScene(1, "Battle", () => Battle(true));
            UnityStandIn.Engine.RegisterScene(2, "Online Battle", () => Battle(false));
            UnityStandIn.Engine.RegisterScene(3, "ForRestart", Restart);
            UnityStandIn.Engine.RegisterScene(4, "Test", TestScene);
            UnityStandIn.Engine.RegisterScene(5, "Tutorial", () => { tutorial = true; Battle(true); tutorial = false; });
        }

        // Set while the tutorial is built: StudyBot plays in GameBot's place.
        static bool tutorial;

        static void Battle(bool offline)
        {
            MainCamera();
            Add<EventSystem>(Obj("EventSystem"));
            // The texts when the battle is played on its own; after the menu, Localizer already holds them.
            Add<CSVReader>(Obj("Localization"), ("csvFile_en", Resources.Load<TextAsset>("Localization_En")), ("csvFile_ru", Resources.Load<TextAsset>("Localization_Ru")));
            var ground = Obj("Ground");
            ground.layer = LayerMask.NameToLayer("Ground");
            Add<BoxCollider>(ground, ("m_Center", new Vector3(64, -0.5f, 70)), ("m_Size", new Vector3(400, 1, 400)));

            var ui = Node("UI", null);
            var game = Obj("Game");
            var controller = Add<GameController>(game, ("UnitsDatabases", UnitDatabases.All), ("GameUIControllerObject", ui), ("_Interface", ui.transform));

            // The network service comes first, so it is Instance before the others' Init; the RPCs it relays
            // by SendMessage reach the BuildingPlacer on its object.
            var net = Obj("NetServices", game.transform);
            // A scene view: PUN numbers these below 1000, the same in every player's copy of the scene.
            var view = Add<PhotonView>(net, ("viewID", 1));
            NetServices services;
            if (offline)
            {
                var settings = Add<Settings>(net);
                services = Add<OfflineServices>(net);
                Set(settings, ("_netServices", services));
            }
            else services = Add<NetServices>(net);
            var economic = Add<Economic>(net, ("CommandCoins", new[] { 300f, 300f }), ("CommandBattlePoints", new[] { 0f, 0f }),
                ("Settingses", new[]
                {
                    Stage(0, 1, 15, 8, 1),
                    Stage(120, 1, 12, 12, 1),
                    Stage(300, 1, 10, 16, 2),
                }));
            var placer = Add<BuildingPlacer>(net, ("GridSize", 2.5f), ("PathLine", 2), ("GroundMask", (LayerMask)LayerMask.GetMask("Ground")),
                ("_commandSettings", new[] { Place(115, 77, 0), Place(45, 119, 1) }));
            Add<BuildPlace>(net, ("BuildingNames", BattleAssets.Buildings.Values.SelectMany(b => b).ToList()), ("PoolCount", 40),
                ("Prefab", BattleAssets.BuildMarker));
            var cameraMove = Add<CameraMove>(net, ("minPos", MinPos), ("maxPos", MaxPos), ("CenterCameraHeigh", 4f), ("CameraBack", 4f));
            Set(services, ("Prefabs", BattleAssets.Units));

            // The player's spells stand apart from Game, whose broadcast Init would convert their percentages a second
            // time: PlayerSkills inits them itself when the game starts. The attack and armour buffs last ten seconds.
            var skills = Obj("PlayerSkills");
            var buff = ("duration", (object)10f);
            Set(services, ("PlayerSkills", Add<PlayerSkills>(skills,
                ("PlauerAttack", Add<PlayerAttack>(skills, buff)), ("PlayerArmor", Add<PlayerArmor>(skills, buff)), ("PlayerAttack2", Add<PlayerAttack2>(skills, buff)),
                ("PlayerArmor2", Add<PlayerArmor2>(skills, buff)), ("PlayerHeal", Add<PlayerHeal>(skills)))));

            Add<GridBuilder>(Obj("Grid", game.transform), ("DatAsset", Resources.Load<TextAsset>("BattleGrid")));
            Add<EffectPool>(Obj("EffectPool", game.transform), ("Prefabs", BattleAssets.Effects), ("localPoolEffects", BattleAssets.LocalEffects));
            var music = Obj("AudioPlayer", game.transform);
            Add<AudioPlayer>(music, ("audioSettings", new[] { BattleAssets.Audio }), ("musicAudioSources", new[] { Add<AudioSource>(music, ("m_Loop", true), ("m_Clip", Placeholders.Clip("Battle Music"))) }));
            var bars = Obj("HpBarsSettings", game.transform);
            Add<HpBarsSettings>(bars, ("Show", Pop(bars, "Show", 0f, 1f)), ("Hide", Pop(bars, "Hide", 1f, 0f)));
            Add<DamageIncreaseScheduler>(Obj("DamageIncreaseScheduler", game.transform), ("TimespanBuffs", new[] { Buff(120, 0.2f), Buff(240, 0.5f), Buff(360, 1f) }));
            Add<GameStatusSenderToServer>(Obj("GameStatusSender", game.transform));
            if (tutorial) TutorialBot.Add(Obj("Bot", game.transform));
            else if (offline) BotOf(Obj("Bot", game.transform));

            Screen(ui.transform, economic, cameraMove);
            // NetServices.Restart has no caller in code: the settings' button sends everyone to "ForRestart".
            Press("Restart Button", ui.transform.Find("Settings"), services, "Restart");
            Defaults(game);
            Defaults(skills);
            Defaults(ui);
        }

        static void MainCamera()
        {
            var go = Obj("Main Camera");
            go.tag = "MainCamera";
            Add<Camera>(go);
            Add<AudioListener>(go);
            go.transform.position = MinPos;
            go.transform.rotation = CameraRotation;
        }

        static Economic.EconomicSettings Stage(float time, float coinEvery, float pointEvery, float coins, float points) =>
            new Economic.EconomicSettings { Time = time, DeltaTimeCoin = coinEvery, DeltaTimeBattlePoint = pointEvery, AditiveCoin = coins, AditiveBattlePoint = points };

        static DamageIncreaseScheduler.TimespanBuff Buff(float time, float coef) => new DamageIncreaseScheduler.TimespanBuff { TimeSpan = time, AttackCoef = coef };

        // Each team's build grid: its centre (where the castle stands) and half sizes; turned 45° by BuildingPlacer.
        static object Place(float x, float z, byte command)
        {
            var setting = Activator.CreateInstance(typeof(BuildingPlacer).GetNestedType("Setting", System.Reflection.BindingFlags.NonPublic), true);
            Set(setting, ("x", x));
            Set(setting, ("z", z));
            Set(setting, ("xHalfSize", 10f));
            Set(setting, ("zHalfSize", 10f));
            Set(setting, ("commandId", command));
            return setting;
        }

        // A health bar's pop in or out: its scale eased between the two ends in a third of a second.
        static ActionControllerDependency Pop(GameObject parent, string name, float from, float to) =>
            Add<ActionControllerDependency>(Obj(name, parent.transform), ("isScaleFlag", true), ("samescale", true), ("isTimeScaleAddiction", true),
                ("scaleCurvesX", new[] { new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.3f, 1)) }));

        // The bot builds each race's buildings from its coins and answers the player's: a warrior by
        // ranged units, a ranged unit by mages, a mage by warriors (indexes into the race's counter list).
        static void BotOf(GameObject go)
        {
            string[] Of(UserData.RaceType race) => BattleAssets.Buildings[race];
            List<ContrUnits> Counters(UnitsDatabase database) => database.UnitsData.Where(d => !d.unitStats.isBuilding && d.linkedKey != "")
                .Select((d, i) =>
                {
                    var answer = i < 2 ? "2,3" : i < 4 ? "4,5" : "0,1";
                    return new ContrUnits { keyUnit = d.key, nameUnit = d.key, contrUnits = new V5Race { human = answer, nature = answer, naga = answer, undead = answer, orc = answer } };
                }).ToList();
            Add<GameBot>(go, ("HumanRace", Of(UserData.RaceType.Human)), ("NatureRace", Of(UserData.RaceType.Nature)), ("NagaRace", Of(UserData.RaceType.Naga)),
                ("listHumanContrUnits", Counters(UnitDatabases.Human)), ("listNatureContrUnits", Counters(UnitDatabases.Nature)),
                ("listNagaContrUnits", Counters(UnitDatabases.Naga)),
                ("BuildCountIncrease", new AnimationCurve(new Keyframe(0, 0), new Keyframe(4, 2))));
        }

        // ---- the screen ----

        static void Screen(Transform ui, Economic economic, CameraMove cameraMove)
        {
            var gameUi = Add<GameUiController>(ui.gameObject);

            var header = Node("Header", ui);
            var playerName = Label("Player Name", header.transform);
            var opponentName = Label("Opponent Name", header.transform);
            var info = Node("Opponent Info", header.transform);
            ((RectTransform)info.transform).anchoredPosition = new Vector2(0, -125);
            Press("Opponent Button", header.transform, gameUi, "OpponentInfoClick");
            Set(gameUi, ("HederPanel", new HederPanel
            {
                PlayerName = Label("Name", header.transform), OpponentName = Label("Name", info.transform),
                PlayerBanner = Picture("Player Banner", header.transform), OpponentBanner = Picture("Opponent Banner", info.transform),
                OpponrntInfo = (RectTransform)info.transform,
                OpponentLevel = Label("Level", info.transform), OpponentWins = Label("Wins", info.transform), OpponrntBattleRate = Label("Rate", info.transform),
            }));

            var coins = Node("Coins", ui);
            Add<CoinVisualize>(coins, ("CoinCountText", coins.AddComponent<Text>()));
            var points = Node("Battle Points", ui);
            Add<BattlePointVisualize>(points, ("BattlePointText", points.AddComponent<Text>()));
            // The clock hides while the build panel is open; the timer counting behind it keeps running.
            var timer = Node("Timer", ui);
            var clock = Node("Clock", timer.transform);
            Add<TimerVisualize>(timer, ("timer_txt", clock.AddComponent<Text>()));

            Press("Build Button", ui, gameUi, "ViewBuildGrid");
            Press("Settings Button", ui, gameUi, "SettingsBtn_Click");
            var spells = Node("Spells", ui).transform;
            Press("Bomb Button", spells, gameUi, "BobmButtonClick");
            var smallBomb = Spell(spells, "Small bomb Button", gameUi, "SmallBobmButtonClick", 20);
            var attack = Spell(spells, "Attack Button", gameUi, "AttackButtonClick", 30);
            var armor = Spell(spells, "Armor Button", gameUi, "ArmourButtonClick", 30);
            var hill = Spell(spells, "Hill Button", gameUi, "HillButtonClick", 25);

            var build = BuildPanel(ui, gameUi);
            var charInfo = CharInfo(ui);
            var actionText = Node("Action Text", ui);
            var textImage = actionText.AddComponent<Image>();
            var texts = new[] { "Defence Up", "Battle Start", "Damage", "Attack Up", "Heal" }.Select(Art).ToArray();
            var actionPanel = Add<PlayerActionTextPanel>(actionText, ("_textImage", textImage), ("_texts", texts));
            var settings = SettingsOf(ui);
            var connect = Node("Connect Panel", ui, false);
            var connectPanel = Add<ConnectEmptyPanel>(connect, ("label", Label("Message", connect.transform)));

            Animator Result(string name, bool active)
            {
                var go = Node(name, ui, active);
                Picture(name + " Image", go.transform, name);
                return go.AddComponent<Animator>();
            }
            var preloader = Result("Preloader", true);
            var win = Result("Win Panel", false);
            var lose = Result("Lose Panel", false);

            var tutorial = Node("Tutorial", ui).transform;
            var hints = new[] { "Hint Pick Card", "Hint Ranged Tab", "Hint Buy", "Hint Build Button" }
                .Select(n => new TutorialObject { editor_key = n, tutorial_object = Picture(n, tutorial, n).gameObject }).ToList();
            foreach (var hint in hints) hint.tutorial_object.SetActive(false);

            SetAll(gameUi,
                ("_cameraMove", cameraMove), ("Economic", economic),
                ("listColorsFramesUnit", new[] { "Green", "Blue", "Purple", "Orange", "Red" }.Select(c => Art("Frame " + c)).ToList()),
                ("mc_ConnectEmptyPanel", connectPanel), ("mc_BuildPanelController", build), ("CharInfoPanel", charInfo),
                ("Preloader", preloader), ("WinPanel", win), ("LoosePanel", lose),
                ("SettingsPanel", settings), ("ActionTextPanel", actionPanel), ("TimerObject", clock),
                ("player_name_txt", playerName), ("opponent_name_txt", opponentName),
                ("listTutorialObjects", hints), ("smallBomb", smallBomb), ("attack", attack), ("armor", armor), ("hill", hill));
        }

        static void SetAll(object target, params (string field, object value)[] fields)
        {
            Set(target, fields);
        }

        // A spell button: its name is what GameUiController checks when the button is pressed again.
        static UserSkil Spell(Transform parent, string name, GameUiController gameUi, string onClick, float rollback)
        {
            var button = Press(name, parent, gameUi, onClick);
            var light = Picture("Light", button.transform, "Selected");
            light.enabled = false;
            return new UserSkil
            {
                Button = button.transform, Light = light, SkilView = Picture("Icon", button.transform, name),
                TimeText = Label("Time", button.transform), RollbackTime = rollback,
            };
        }

        // The build panel: three tabs (warriors, ranged, mages) of each race's buildings, three cards, and the
        // selected card's info with its buy button. It is off until BuildPlace shows it for a chosen cell.
        static BuildPanelController BuildPanel(Transform ui, GameUiController gameUi)
        {
            var panel = Node("Build Panel", ui, false);
            var panelUi = Add<PlayerActionsPanel>(panel);
            var controller = panel.AddComponent<BuildPanelController>();
            var gray = new Material((Shader)null) { name = "Gray" };

            var info = Node("Info", panel.transform);
            var infoPanel = Add<BuildInfoPanel>(info,
                ("CoinCostText", Label("Gold", info.transform)), ("BattleCoinCostText", Label("Battle Points", info.transform)),
                ("Level", Label("Level", info.transform)), ("Descriprion", Label<LocalUIText>("Description", info.transform)),
                ("Name", Label<LocalUIText>("Name", info.transform)), ("lock_text", Label<LocalUIText>("Lock", info.transform)),
                ("avatar", Picture("Avatar", info.transform)), ("frame_avatar", Picture("Frame", info.transform)), ("GrayMaterial", gray),
                ("Skills", new[] { Stat(info.transform, "Health"), Stat(info.transform, "Damage") }));
            var buy = Press("Buy Button", info.transform, infoPanel, "BuildSelectedUnit");
            buy.targetGraphic = buy.GetComponent<Image>();
            Set(infoPanel, ("BuyButton", buy));

            var cards = Enumerable.Range(1, 3).Select(i =>
            {
                var go = Node("Card " + i, panel.transform);
                var card = go.AddComponent<BuildData>();
                var bp = Node("Battle Points", go.transform);
                SetAll(card, ("GrayMaterial", gray), ("UnitImage", Picture("Unit", go.transform)), ("FrameImage", Picture("Frame", go.transform)),
                    ("CoinImage", Picture("Coin", go.transform, "Coin")), ("LockImage", Picture("Lock", go.transform, "Lock")),
                    ("c_CostText", Label("Gold", go.transform)), ("bp_CostText", Label("Cost", bp.transform)), ("bp_object", bp),
                    ("DescriptionText", Label("Level", go.transform)), ("mc_buildInfoPanel", infoPanel), ("tube_active", Node("Selected", go.transform, false)));
                OnClick(go.AddComponent<Button>(), card, "SelectUnit").targetGraphic = card.UnitImage;
                return card;
            }).ToList();

            var tabs = new[] { "Warriors Tab", "Ranged Tab", "Mages Tab" }
                .Select((name, i) => Press(name, panel.transform, controller, "SelectTab", i).gameObject).ToList();
            Press("Close Button", panel.transform, gameUi, "HideRacePanel");

            CharacterType Race(UserData.RaceType race)
            {
                var buildings = BattleAssets.Buildings[race];
                List<UnitInfo> Tab(int i) => buildings.Skip(2 * i).Take(2).Select(b => new UnitInfo { nameUnit = b }).ToList();
                return new CharacterType { list_wariors_unitsInfo = Tab(0), list_ranged_unitsInfo = Tab(1), list_mages_unitsInfo = Tab(2) };
            }
            SetAll(controller, ("Panel", panelUi), ("listUnitsObjectOnScene", cards), ("listTabsBottons", tabs),
                ("humans_race", Race(UserData.RaceType.Human)), ("natures_race", Race(UserData.RaceType.Nature)), ("amphibian_race", Race(UserData.RaceType.Naga)));
            // The cheapest building of each race gets a gold frame when the panel opens.
            Add<BuildHelper>(panel, ("IsOn", true), ("Panel", panelUi), ("SelectOptions", BattleAssets.Buildings.Values.Select(b => b[0]).ToArray()));
            return controller;
        }

        static BuildInfoPanel.SkillView Stat(Transform parent, string name)
        {
            var go = Node(name, parent);
            return new BuildInfoPanel.SkillView { Parent = go, Sprite = Picture("Icon", go.transform, name), Value = Label("Value", go.transform) };
        }

        static CharInfoPanel CharInfo(Transform ui)
        {
            // Shown and hidden by fading, drawn clear until a unit is tapped; a hide leaves it inactive.
            var go = Node("Char Info", ui);
            var t = go.transform;
            string[] attacks = Enum.GetNames(typeof(AttackType)), defences = Enum.GetNames(typeof(DefType));
            var panel = Add<CharInfoPanel>(go,
                ("unitImg", Picture("Unit", t)), ("unitBorder", Picture("Frame", t)), ("HpBar", Picture("Hp", t, "Hp")), ("BgHpBar", Picture("Hp Trail", t, "Hp Trail")),
                ("AttakType", Picture("Attack Type", t)), ("DefenceType", Picture("Defence Type", t)),
                ("unitlevel", Label("Level", t)), ("HpCount", Label("Health", t)), ("AttakForce", Label("Damage", t)), ("Defence", Label("Defence", t)),
                ("AttackType", Label("Targets", t)), ("AttakForceDelta", Label("Damage Bonus", t)), ("DefenceDelta", Label("Defence Bonus", t)),
                ("AttakTypes", attacks.Select(a => Art("Attack " + a)).ToArray()),
                ("DefenceTypes", defences.Select(d => Art("Defence " + d)).ToArray()));
            foreach (var graphic in go.GetComponentsInChildren<Graphic>(true)) graphic.color = Color.clear;
            return panel;
        }

        static SettingsPanel SettingsOf(Transform ui)
        {
            var go = Node("Settings", ui, false);
            var panel = go.AddComponent<SettingsPanel>();
            SettingsSlider Slider(string name)
            {
                var slider = Node(name, go.transform);
                var area = Node("Area", slider.transform);
                ((RectTransform)area.transform).sizeDelta = new Vector2(300, 40);
                var pointer = Node("Pointer", area.transform);
                ((RectTransform)pointer.transform).sizeDelta = new Vector2(40, 40);
                return Add<SettingsSlider>(slider, ("Arrea", area.transform), ("Pointer", pointer.transform), ("Percent", Label("Percent", slider.transform)));
            }
            SetAll(panel, ("Music", Slider("Music")), ("Sounds", Slider("Sounds")));
            Press("Surrender Button", go.transform, panel, "OnSurrenderedBtn_Click");
            // LightFinish has no caller in code: the settings' button ends the battle as the player's win.
            Press("Finish Button", go.transform, panel, "LightFinish");
            Press("Close Button", go.transform, panel, "Hide");
            return panel;
        }

        // ---- the restart path ----

        // The countdown before the game leaves the room and loads "Test".
        static void Restart()
        {
            MainCamera();
            var ui = Node("UI", null);
            Add<Resrart>(Obj("Restart"), ("Text", Label("Countdown", ui.transform)), ("Delay", 30f));
        }

        // The hex grid test: Test builds a grid and sends the agent across it with HexMoveObject.
        static void TestScene()
        {
            MainCamera();
            var agent = Obj("Agent");
            Add<BoxCollider>(agent);
            var targets = Add<MeleeWarriorTarget>(agent);
            var move = Add<MoveAgent>(agent);
            move.MoveObject = new HexMoveObject { TargetSystem = targets };
            var game = Obj("Game");
            Add<Assets._Scripts.Game.Test>(game, ("Agent", move));
            Defaults(agent);
            Defaults(game);
        }
    }
}
