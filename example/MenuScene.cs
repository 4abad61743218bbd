// Scene 0 "MainMenu": the menu's objects with the game's own components, their serialized fields set as the
// scene sets them, and each button wired to the handler that its name and the code imply. Pages and windows
// have no Animator, so they close at once. Names are short, so that a player types `click Tabs/Shop`.
using System;
using System.Linq;
using Assets._Scripts;
using MainMenu.UIOther;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;
using static Example.Builder;
using Race = UserData.RaceType;

namespace Example
{
    internal static class MenuScene
    {
        static readonly Race[] Races = { Race.Human, Race.Nature, Race.Naga, Race.Undead };
        static readonly string[] Chests = { "Wood", "Silver", "Gold" };

        internal static void Build()
        {
            // Buttons receive no clicks without an EventSystem.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // First, so that Localizer is ready when the texts below wake.
            Set(new GameObject("Localization").AddComponent<CSVReader>(),
                ("csvFile_en", Resources.Load<TextAsset>("Localization_En")), ("csvFile_ru", Resources.Load<TextAsset>("Localization_Ru")));

            // The preloader is a root object of its own and starts inactive.
            var preloader = Add<PreloaderGame>("Preloader", null, false);
            Set(preloader, ("lebelProgress", Label("Progress", preloader.transform)), ("imageProgress", Picture("Bar", preloader.transform, "bar")),
                ("lebelVersion", Label("Version", preloader.transform)));
            // CoreMenu holds the preloader, so the preloader is made first.
            Core(preloader);

            var canvas = Node("Canvas", null).transform;
            var ui = canvas.gameObject.AddComponent<UIManager>();
            Header(ui, canvas);
            var pages = Node("Pages", canvas).transform;
            // The shop is built before the pages list because ShopPopup needs it.
            var shop = Shop(pages);
            // The page order Event, Shop, Battle, Map, Barrack must match the tab indices 0 to 4
            // that Tabs passes to Tab_Press.
            Set(ui, ("pageList", new object[]
            {
                F(("name", "Event"), ("page", Events(pages))), F(("name", "Shop"), ("page", shop)),
                F(("name", "Battle"), ("page", Battle(pages))), F(("name", "Map"), ("page", Map(pages))),
                F(("name", "Barrack"), ("page", Barrack(pages))),
            }));
            Tabs(ui, canvas);
            var windows = Node("Windows", canvas).transform;
            // The chest window's name starts with a Cyrillic С, as the game opens it; its object's name is plain.
            Set(ui, ("windowList", new object[]
            {
                F(("name", "EndTheFight"), ("window", EndTheFight(windows))), F(("name", "ShopPopup"), ("window", ShopPopup(windows, shop))),
                F(("name", "UPUnit"), ("window", UnitWindow(windows))), F(("name", "\u0421hestBox"), ("window", ChestWindow(windows))),
            }));
            Set(ui, ("chestOpening", ChestOpening(canvas)), ("loadBattel", Loading()));
        }

        static void Core(PreloaderGame preloader)
        {
            // There are six frame colours, indexed by ColorType 0 to 5, and four race colours in
            // Races order. Both arrays must keep these lengths for the Select calls below.
            var colors = new[] { Color.white, new Color(0.3f, 0.85f, 0.2f), new Color(0.2f, 0.5f, 1f), new Color(0.6f, 0.3f, 0.9f), new Color(1f, 0.6f, 0.1f), Color.red };
            var raceColors = new[] { new Color(0.2f, 0.4f, 0.9f), new Color(0.2f, 0.7f, 0.2f), new Color(0.1f, 0.6f, 0.6f), new Color(0.5f, 0.5f, 0.5f) };
            Set(new GameObject("CoreMenu").AddComponent<CoreMenu>(), ("gamePreloader", preloader),
                ("unitsHuman", UnitDatabases.Human), ("unitsNature", UnitDatabases.Nature), ("unitsNaga", UnitDatabases.Naga),
                ("colorUnitFrame", Enumerable.Range(0, 6).Select(c => (object)new UnitFrameColor
                    { colorType = (UserData.ColorType)c, frame = Art("frame_" + (UserData.ColorType)c), color = colors[c] }).ToArray()),
                ("logaRace", Races.Select((r, i) => (object)new CoatOfArmsRace
                    { race = r, logo = Art("logo_" + r), logoSmall = Art("logo_small_" + r), charLogo = Art("hero_" + r), color = raceColors[i] }).ToArray()),
                ("rangGoblet", Enumerable.Range(0, 10).Select(t => (object)new RangGoblet { iconGoblet = Art("goblet_" + t), color = Color.Lerp(Color.white, Color.red, t / 9f) }).ToArray()),
                ("spriteChest", Chests.Select(c => (object)new UIChestSprite { name = c, chestClose = Art("chest_" + c), chestOpen = Art("chest_open_" + c) }).ToArray()),
                ("txtNickNames", Resources.Load<TextAsset>("NickNames")));
        }

        // The player's name, level and experience, the balances, and the buttons that open the shop on gold or crystals.
        static void Header(UIManager ui, Transform canvas)
        {
            var header = Node("Header", canvas).transform;
            var player = Node("Player", header).transform;
            var golds = Label("Golds", header);
            // OpenShop receives 0 from the gold button and 1 from the crystals button.
            Press("Add", golds.transform, ui, "OpenShop", 0);
            var crystals = Label("Crystals", header);
            Press("Add", crystals.transform, ui, "OpenShop", 1);
            Set(ui, ("panelUserInfo", F(("avatarFoto", Picture("Avatar", player, "avatar")), ("lebelNikName", Label("Name", player)),
                    ("lebelLevel", Label("Level", player)), ("barProgressXp", Picture("Experience", player, "bar")))),
                ("panelAccount", F(("lebelCoin", golds), ("lebelCrystal", crystals), ("lebelTalisman", Label("Talismans", header)))));
        }

        // The five tabs (UIManager.Tab_Press 0..4); Event, Shop and Barrack stay closed in the tutorial, under a lock.
        static void Tabs(UIManager ui, Transform canvas)
        {
            var tabs = Node("Tabs", canvas).transform;
            // The index i given to Tab_Press is the button's place in this array, which matches
            // pageList.
            var buttons = new[] { "Event", "Shop", "Battle", "Map", "Barrack" }.Select((name, i) => Press(name, tabs, ui, "Tab_Press", i).gameObject).ToArray();
            var badge = Picture("Badge", buttons[0].transform, "badge", false);
            // Each tab gets its own hidden Selected image, in tab order, and the count badge sits
            // on the Event tab.
            Set(ui, ("listTabActive", buttons.Select(b => (object)Picture("Selected", b.transform, "tab_selected", false).gameObject).ToArray()),
                ("eventTabLBN", F(("panelObject", badge.gameObject), ("lebel", Label("Count", badge.transform)))),
                ("TabClosedTutorial", new object[] { buttons[0], buttons[1], buttons[4] }), ("LockClosedTutorial", Picture("Lock", tabs, "lock").gameObject));
        }

        // ---- pages ----

        // Daily quests: a tab per quest group and a pool of rows, copied from the two templates.
        static EventPage Events(Transform pages)
        {
            var page = Add<EventPage>("Event", pages, false);
            var t = page.transform;
            // Tab and Quest below are templates that the page copies for each quest group and each
            // row.
            var tabs = (RectTransform)Node("Tabs", t).transform;
            var tab = Node("Tab", tabs).AddComponent<UIEventTab>();
            var back = tab.gameObject.AddComponent<Image>();
            OnClick(tab.gameObject.AddComponent<Button>(), tab, "ClickButton");
            Set(tab, ("eventPage", page), ("beck", back), ("lebel", Label("Label", tab.transform)), ("imageLebel", Picture("Mark", tab.transform, null, false)));

            var quests = (RectTransform)Node("Quests", t).transform;
            var row = Node("Quest", quests).AddComponent<UIEventsForQuest>();
            var r = row.transform;
            Set(row, ("eventPage", page), ("lebelQuest", Label("Text", r)),
                ("lebelCoin", Reward("Golds", r)), ("lebelCrystal", Reward("Crystals", r)), ("lebelTalisman", Reward("Talismans", r)),
                ("lebelChest", Picture("Chest", r, "chest_award", false).gameObject), ("lebelReceived", Picture("Received", r, "received", false).gameObject),
                ("buttonGetReward", Press("Claim", r, row, "ClickButton")), ("buttonNotActive", Picture("NotReady", r, "claim_off", false).gameObject),
                ("listBeck", new object[] { Picture("Back", r, "quest").gameObject, Picture("BackReceived", r, "quest_received", false).gameObject }),
                ("ImageExclamation", Picture("Exclamation", r, "exclamation", false).gameObject), ("CanvasGroup", row.gameObject.AddComponent<CanvasGroup>()));

            // Each TabState value gets one TabStateData. Disabled is the only state with black
            // text.
            var states = Enum.GetValues(typeof(EventPage.TabState)).Cast<EventPage.TabState>().Select(s => (object)new EventPage.TabStateData
                { typeState = s, beckImage = Art("tab_" + s), textColor = s == EventPage.TabState.Disabled ? Color.black : Color.white }).ToArray();
            Set(page, ("parentTab", tabs), ("prefabEventTab", tab.gameObject), ("parentQuest", quests), ("prefabQuest", row.gameObject),
                ("tabUISettings", F(("basicSettings", states), ("imgLabelNew", Art("mark_new")), ("imgLabelReward", Art("mark_reward")))),
                ("lebelQuestHeading", Label("Heading", t)), ("lebelQuestDescription", Label("Description", t)), ("lebelQuestCount", Label("Count", t)));
            return page;
        }

        static Builder.Fields Reward(string name, Transform parent)
        {
            // The art name is the lowercased name, so "Golds" looks up "golds".
            var panel = Picture(name, parent, name.ToLowerInvariant(), false);
            return F(("objectPanel", panel.gameObject), ("lebel", Label("Value", panel.transform)));
        }

        // The shop's shelves of three products each (UIStoreShelf_*.Button_Click 0..2).
        static ShopPage Shop(Transform pages)
        {
            var page = Add<ShopPage>("Shop", pages, false);
            var content = (RectTransform)Node("Content", page.transform).transform;
            var chests = Add<UIStoreShelf_Chests>("Chests", content);
            // Each shelf has three products, and each button passes its product's index.
            Set(chests, ("shop", page), ("products", Enumerable.Range(0, 3).Select(i =>
            {
                var b = Press(i.ToString(), chests.transform, chests, "Button_Click", i).transform;
                return (object)F(("lebelTitle", Label("Title", b)), ("lebelName", Label("Name", b)), ("icon", Picture("Icon", b)), ("costLebel", Label("Cost", b)),
                    ("costImgCoin", Picture("Coin", b, "coin").gameObject), ("costImgCrystal", Picture("Crystal", b, "crystal").gameObject),
                    ("costFree", Picture("Free", b, "free").gameObject));
            }).ToArray()));
            var gold = Add<UIStoreShelf_Gold>("Gold", content);
            // The icons are numbered 1 to 3 while the products run 0 to 2, hence i + 1 below.
            Set(gold, ("shop", page), ("iconProduct", Enumerable.Range(1, 3).Select(i => (object)Art("gold_pack_" + i)).ToArray()),
                ("products", Enumerable.Range(0, 3).Select(i =>
                {
                    var b = Press(i.ToString(), gold.transform, gold, "Button_Click", i).transform;
                    Picture("Icon", b, "gold_pack_" + (i + 1));
                    return (object)F(("lebelReward", Label("Reward", b)), ("lebelCost", Label("Cost", b)));
                }).ToArray()));
            var crystals = Add<UIStoreShelf_Crystals>("Crystals", content);
            Set(crystals, ("shop", page), ("products", Enumerable.Range(0, 3).Select(i =>
            {
                var b = Press(i.ToString(), crystals.transform, crystals, "Button_Click", i).transform;
                Picture("Icon", b, "crystal_pack_" + (i + 1));
                return (object)F(("lebelReward", Label("Reward", b)));
            }).ToArray()));
            return Set(page, ("content", content), ("shelfChests", chests), ("shelfGold", gold), ("shelfCrystals", crystals));
        }

        // The race, its rating, the search button (BattlePage.Button_Game) and the four chest slots.
        static BattlePage Battle(Transform pages)
        {
            var page = Add<BattlePage>("Battle", pages, false);
            var t = page.transform;
            var race = Node("Race", t).transform;
            var rating = Node("Rating", t).transform;
            var search = Press("Search", t, page, "Button_Game");
            // The button starts on the Peace sprite, the first of listBack.
            search.GetComponent<Image>().sprite = Art("search_Peace");
            var label = Add<LocalUIText>("Label", search.transform);
            label.text = "START";
            var status = Node("Status", t, false);
            return Set(page, ("logoRaces", Picture("Logo", race)), ("lebelNameRaces", Add<LocalUIText>("Name", race)), ("previewRace", Picture("Hero", race)),
                ("panelUserRating", F(("logoRang", Picture("Goblet", rating)), ("lebelTitle", Label("Title", rating)), ("lebelRating", Label("Rank", rating)),
                    ("progress", Picture("Progress", rating, "bar")))),
                ("buttonSearch", F(("button", search), ("background", search.GetComponent<Image>()), ("lebel", label),
                    ("listBack", new object[] { Art("search_Peace"), Art("search_Search"), Art("search_Found") }))),
                ("panelStatusSearch", status), ("lebelStatusSearch", Label("Text", status.transform)),
                ("panel\u0421hestBox", ChestSlots(t)), ("panelTutorial", Picture("Tutorial", t, "hint_start", false).gameObject));
        }

        // Four slots (ChestBoxElement: a ready chest opens, another opens the chest window).
        static Panel\u0421hestBox ChestSlots(Transform parent)
        {
            var panel = Add<Panel\u0421hestBox>("ChestSlots", parent);
            // The three slot backgrounds are new, waiting and ready, in that order.
            return Set(panel, ("listBeckUIBox", new object[] { Art("slot_new"), Art("slot_wait"), Art("slot_ready") }),
                ("listButtonChest", Enumerable.Range(0, 4).Select(i =>
                {
                    // The four slots are named 0 to 3, and each starts with all its state panels
                    // hidden.
                    var slot = Node(i.ToString(), panel.transform).AddComponent<ChestBoxElement>();
                    var s = slot.transform;
                    var top = Node("Top", s, false).transform;
                    var openNow = Node("Price", top, false).transform;
                    var tap = Node("TapToUnlock", s, false).transform;
                    var locked = Node("Locked", s, false).transform;
                    var opening = Node("OpeningTime", s, false).transform;
                    var icon = Picture("Icon", s, null, false);
                    return (object)Set(slot, ("panel\u0421hestBox", panel), ("imageUIBox", slot.gameObject.AddComponent<Image>()),
                        ("objPlaceChest", Picture("Empty", s, "slot_empty").gameObject), ("icon\u0421hest", icon), ("TransformIcon\u0421hest", icon.transform),
                        ("topPanel", top.gameObject), ("lebelTitle", Label("Title", top)), ("objOpenNow", openNow.gameObject), ("lebelOpenCost", Label("Cost", openNow)),
                        ("pl_TapToUnlock", tap.gameObject), ("pl_Locked", locked.gameObject), ("pl_Open", Picture("Open", s, "open", false).gameObject),
                        ("pl_OpeningTime", opening.gameObject), ("listLebelTimeUnlock", new object[] { Label("Time", tap), Label("Time", locked) }),
                        ("lebelTimeOpen", Label("Time", opening)));
                }).ToArray()));
        }

        // The race map: a country per race (its border's button calls UIMapCountries.ClickBorder), the race's
        // description with Select (MapPage.Buttom_Selected) and Close (MapPage.ResetSelected), and the first launch's
        // tutorial arrows.
        static MapPage Map(Transform pages)
        {
            var page = Add<MapPage>("Map", pages, false);
            var t = page.transform;
            // Only the first three races, Human, Nature and Naga, get a country on the map.
            var countries = Races.Take(3).Select(r =>
            {
                var country = Node(r.ToString(), t).AddComponent<UIMapCountries>();
                var border = country.gameObject.AddComponent<Image>();
                border.sprite = Art("border_" + r);
                country.gameObject.AddComponent<Button>();
                return Set(country, ("race", r), ("border", border), ("borderSelect", Picture("Selected", country.transform, "border_selected", false)));
            }).ToArray();
            var description = Node("Description", t, false).transform;
            var tutorial = Node("Tutorial", t, false).transform;
            Press("Select", description, page, "Buttom_Selected");
            Press("Close", description, page, "ResetSelected");
            // The selection pulse goes from 0 up to 1 at half and back to 0.
            page.selectAnimation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            return Set(page, ("countries", countries.Cast<object>().ToArray()),
                ("LebelsNameRace", countries.Select(c => (object)F(("lebel", Picture("Name", c.transform)),
                    ("eng", Art("name_en_" + c.GetRace)), ("ru", Art("name_ru_" + c.GetRace)))).ToArray()),
                ("panelDescription", description.gameObject), ("raceChar", Picture("Hero", description)), ("lebelDescription", Label("Text", description)),
                ("panelTutorial", tutorial.gameObject), ("arrowCountries", countries.Select(c => (object)Picture("Arrow" + c.GetRace, tutorial, "arrow").gameObject).ToArray()),
                ("arrowSelect", Picture("ArrowSelect", tutorial, "arrow", false).gameObject));
        }

        // The race's units as plates (UnitPlate opens the upgrade window) and the button back to the map.
        static BarrackPage Barrack(Transform pages)
        {
            var page = Add<BarrackPage>("Barrack", pages, false);
            var t = page.transform;
            var units = (RectTransform)Node("Units", t).transform;
            Press("OpenMap", t, page, "Button_OpenMap");
            return Set(page, ("raceLogo", Picture("Logo", t)), ("previewRace", Picture("Hero", t)), ("viewScroll", units),
                ("unitPlate", Enumerable.Range(0, 9).Select(i =>
                {
                    var plate = Add<UnitPlate>(i.ToString(), units, false);
                    var level = Node("Level", plate.transform).transform;
                    var progress = Node("Progress", plate.transform).transform;
                    return (object)Set(plate, ("unitCard", Card("Card", plate.transform)),
                        ("panelLevel", F(("panel", level.gameObject), ("upgrade", Picture("Upgrade", level, "upgrade", false).gameObject), ("lebelLvl", Label("Text", level)))),
                        ("panelProgress", progress.gameObject), ("barCoin", Bar("Golds", progress)), ("barTalisman", Bar("Talismans", progress)));
                }).ToArray()));
        }

        static Builder.Fields Bar(string name, Transform parent)
        {
            var bar = Picture(name, parent, "bar");
            return F(("imgProgress", bar), ("labelCount", Label("Count", bar.transform)), ("ProgressFull", Picture("Full", bar.transform, "bar_full", false).gameObject));
        }

        static UnitCard Card(string name, Transform parent)
        {
            var card = Add<UnitCard>(name, parent);
            return Set(card, ("layerUnit", Picture("Unit", card.transform)), ("layerFrameColor", Picture("Frame", card.transform)),
                ("objectNotActive", Picture("Locked", card.transform, "card_locked", false).gameObject));
        }

        // ---- windows and panels ----

        static WindowEndTheFight EndTheFight(Transform windows)
        {
            var window = Add<WindowEndTheFight>("EndTheFight", windows, false);
            var t = window.transform;
            var chest = Node("Chest", t).transform;
            var coin = Node("Golds", t).transform;
            Press("Ok", t, window, "Button_Cancel");
            return Set(window, ("lebelRating", Label("Rating", t)), ("panel\u0421heat", chest.gameObject), ("icon\u0421heat", Picture("Icon", chest)),
                ("lebel\u0421heatName", Label("Name", chest)), ("limitCheast", Picture("Limit", chest, "limit", false).gameObject),
                ("panel\u0421oin", coin.gameObject), ("lebelCoin", Label("Value", coin)));
        }

        // A gold pack's or a chest's offer; Buy calls WindowShopPopup.Button_Click.
        static WindowShopPopup ShopPopup(Transform windows, ShopPage shop)
        {
            var window = Add<WindowShopPopup>("ShopPopup", windows, false);
            var t = window.transform;
            var gold = Node("Gold", t, false).transform;
            var goldBuy = Press("Buy", gold, window, "Button_Click");
            var chest = Node("Chest", t, false).transform;
            var chestBuy = Press("Buy", chest, window, "Button_Click");
            Press("Close", t, window, "Hide");
            // The gold offer's panel is the one set as content. The chest offer uses its own
            // fields.
            return Set(window, ("shop", shop), ("content", gold.gameObject), ("labelHeader", Label("Header", gold)), ("iconProduct", Picture("Icon", gold)),
                ("Lebel_Count", Label("Count", gold)), ("imgButton", goldBuy.GetComponent<Image>()), ("lebelButton", Label("Price", goldBuy.transform)),
                ("beckButton", new object[] { Art("buy"), Art("buy_off") }),
                ("content\u0421hest", chest.gameObject), ("icon\u0421hestBox", Picture("Icon", chest)), ("lebelHead", Label("Header", chest)),
                ("informerTalisman", Informer("Talismans", chest)), ("informerXP", Informer("Experience", chest)), ("informerGold", Informer("Golds", chest)),
                ("img\u0421hestButton", chestBuy.GetComponent<Image>()), ("lebel\u0421hestButton", Label("Price", chestBuy.transform)));
        }

        static Builder.Fields Informer(string name, Transform parent)
        {
            var row = Picture(name, parent, name.ToLowerInvariant());
            return F(("objectUI", row.gameObject), ("lebel", Label("Value", row.transform)));
        }

        // A unit's card, stats (UICoreUnitProperties, eight rows) and its upgrade (WindowUnitLevelUp.Button_LevelUP).
        static WindowUnitLevelUp UnitWindow(Transform windows)
        {
            var window = Add<WindowUnitLevelUp>("UPUnit", windows, false);
            var t = window.transform;
            var stats = Add<UICoreUnitProperties>("Stats", t);
            // These eight row names are the rows UICoreUnitProperties fills.
            Set(stats, ("properties", new[] { "Health", "Damage", "Armor", "AttackSpeed", "Targets", "Speed", "Range", "Respawn" }.Select(n =>
                {
                    var row = Add<UIUintProperties>(n, stats.transform);
                    return (object)Set(row, ("icon", Picture("Icon", row.transform)), ("lebelName", Label("Name", row.transform)), ("lebelValues", Label("Value", row.transform)));
                }).ToArray()),
                ("listAttack", Enum.GetNames(typeof(AttackType)).Select(n => (object)Art("attack_" + n)).ToArray()),
                ("listArmor", Enum.GetNames(typeof(DefType)).Select(n => (object)Art("armor_" + n)).ToArray()),
                ("attackSpeed", Art("attack_speed")), ("healthPoints", Art("health")), ("speed", Art("speed")), ("range", Art("range")),
                ("target", Art("targets")), ("time", Art("respawn")));
            var levelUp = Press("LevelUp", t, window, "Button_LevelUP");
            Press("Close", t, window, "Hide");
            return Set(window, ("unitCard", Card("Card", t)), ("lebelUnitName", Label("Name", t)), ("lebelLevel", Label("Level", t)),
                ("lebelDescription", Label("Description", t)), ("unitProperties", stats), ("buttonLevelUP", levelUp.gameObject),
                ("lebelCostLevelUp", Label("Cost", levelUp.transform)), ("lebelCostTalismans", Label("Talismans", t)));
        }

        // A chest's contents and, by its status, Unlock (WindowChestBox.Button_Unlocked), OpenNow or, while another
        // chest opens, AnotherOpens (both WindowChestBox.Button_OpenNow).
        static WindowChestBox ChestWindow(Transform windows)
        {
            var window = Add<WindowChestBox>("ChestBox", windows, false);
            var t = window.transform;
            // All three panels start hidden, since the chest's status decides which one shows.
            // OpenNow and AnotherOpens both call Button_OpenNow.
            var unlock = Press("Unlock", t, window, "Button_Unlocked", active: false);
            var openNow = Press("OpenNow", t, window, "Button_OpenNow", active: false);
            var another = Press("AnotherOpens", t, window, "Button_OpenNow", active: false);
            Press("Close", t, window, "Hide");
            return Set(window, ("icon\u0421hestBox", Picture("Icon", t)), ("lebelHead", Label("Header", t)),
                ("currentOpen\u0421hest", (RectTransform)Picture("Slot", t, "slot_highlight").transform),
                ("informerTalisman", Informer("Talismans", t)), ("informerXP", Informer("Experience", t)), ("informerGold", Informer("Golds", t)),
                ("informerCard", Informer("Cards", t)),
                ("objectPanelUnlocked", unlock.gameObject), ("lebelUnlockedTime", Label("Time", unlock.transform)),
                ("objectPanelOpenNow", openNow.gameObject), ("imgButtonOpenNow", openNow.GetComponent<Image>()),
                ("lebelOpenTime", Label("Time", openNow.transform)), ("lebelOpenNowCost", Label("Cost", openNow.transform)),
                ("objectPanelAnotherOpens", another.gameObject), ("imgButtonAnotherOpens", another.GetComponent<Image>()), ("lebelOpenCost", Label("Cost", another.transform)),
                ("listSpritButton", new object[] { Art("button"), Art("button_off") }));
        }

        // What an opened chest gave (ChestOpeningBetween; Ok hides it), with a unit card copied per unit.
        static ChestOpeningBetween ChestOpening(Transform canvas)
        {
            var panel = Add<ChestOpeningBetween>("ChestOpening", canvas, false);
            var t = panel.transform;
            GameObject card;
            // The card template is built inside the asset scope with no parent, so it stays out of
            // the panel and is only copied.
            using (Engine.AssetScope()) card = Card("UnitCard", null).gameObject;
            Press("Ok", t, panel, "Hide");
            return Set(panel, ("iconChest", Picture("Icon", t)), ("lebelChestName", Label("Name", t)),
                ("rewardCoin", Plate("Golds", t)), ("rewardTalisman", Plate("Talismans", t)), ("rewardXP", Plate("Experience", t)), ("rewardCrystal", Plate("Crystals", t)),
                ("prefabsUnitCart", card), ("parentUnitCart", Node("Cards", t).transform));
        }

        static RewardPlate Plate(string name, Transform parent)
        {
            var plate = Add<RewardPlate>(name, parent, false);
            return Set(plate, ("image", Picture("Icon", plate.transform, name.ToLowerInvariant())), ("lebel", Label("Value", plate.transform)),
                ("listIcon", new object[0]), ("listFromSum", new object[0]));
        }

        // The versus screen while a battle loads; a root of its own, as it outlives the menu (DontDestroyOnLoad).
        static LoadingBattel Loading()
        {
            var loading = Add<LoadingBattel>("LoadingBattel", null, false);
            var t = loading.transform;
            var versus = Node("Versus", t).transform;
            return Set(loading, ("panelVersus", versus.gameObject), ("Fighter_1", Fighter("Fighter1", versus)), ("Fighter_2", Fighter("Fighter2", versus)),
                ("fillProgres", Picture("Bar", t, "bar")), ("lebelProgres", Label("Progress", t)),
                ("listAva", Races.Select(r => (object)Art("avatar_" + r)).ToArray()));
        }

        static PreloaderPUFighter Fighter(string name, Transform parent)
        {
            var fighter = Add<PreloaderPUFighter>(name, parent);
            var f = fighter.transform;
            return Set(fighter, ("avatar", Picture("Avatar", f)), ("lebelNickName", Label("Name", f)), ("raceLogo", Picture("Race", f)),
                ("lebelNameRace", Label("RaceName", f)), ("rangIcon", Picture("Goblet", f)), ("lebelRang", Label("Rank", f)));
        }
    }
}
