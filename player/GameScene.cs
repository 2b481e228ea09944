// The game scene (build index 2): the run's managers, the map and cameras, the HUD and its panels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CameraControl;
using CardSystem;
using CardSystem.Cards;
using CityEventSystem;
using Environment;
using GridSystem;
using GridSystem.Structures;
using Managers;
using PerkSystem;
using Props;
using SaveSystem;
using ScriptableObjects;
using ScriptableObjects.CardInfos;
using ScriptableObjects.CityEvents;
using StandIn;
using Steamworks.NET;
using TMPro;
using UI;
using UI.UIPanels;
using UI.UIPanels.UpgradePanel;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class GameScene
    {
        public static void Orders()
        {
            // RunManager.Start sets every manager's rules from the mode, builds the map and deals
            // day 1. The Starts that read a rule flag (HandManager, DeckManager, MayorButton and
            // TutorialManager add listeners only while money, population or alerts are on), the
            // map (CameraController, EnvironmentManager) or the mode (SandboxSaver) come after it.
            Engine.SetExecutionOrder(typeof(RunManager), -50);
        }

        public static void Build()
        {
            Prefabs.Register();
            var canvas = Kit.Obj("Canvas");
            var uiCamera = Cameras();

            var run = Kit.New<RunManager>("RunManager");
            Kit.New<ResourceManager>("ResourceManager");
            Infos(Kit.New<AlertManager>("AlertManager"), "game/alerts");
            Kit.New<CityLevelManager>("CityLevelManager");
            var goals = Kit.New<GoalManager>("GoalManager");
            Kit.Set(goals, "infos", Assets.LoadAll<GoalInfo>("goals").ToArray());
            Infos(goals, "goals/rewards");
            Prefabs.Fill(goals);
            Kit.New<QuestManager>("QuestManager");
            Infos(Kit.New<UpgradeManager>("UpgradeManager"), "upgrades");
            var events = Kit.New<CityEventsManager>("CityEventsManager");
            Infos(events, "events");
            Kit.Set(events, "firePrefab", Assets.Prefab("FireEffect"));
            Infos(Kit.New<TutorialManager>("TutorialManager"), "game/tutorials");
            Kit.New<SandboxSaver>("SandboxSaver");
            Kit.New<AchievementsController>("AchievementsController");

            var hud = Hud(canvas.transform, run);
            var map = Map(canvas.transform, uiCamera);
            Cards(canvas.transform, uiCamera, hud);
            Perks(canvas.transform, uiCamera);
            Panels(canvas.transform, run, hud, uiCamera);
            Environment(map);

            var messages = Kit.New<MessageManager>("MessageManager");
            Kit.Set(messages, "messagesParent", Kit.Obj("MessagesParent", canvas.transform).transform);
            Kit.Set(messages, "messagePopup", Prefabs.Get<MessagePopup>("MessagePopup"));
            Kit.Set(messages, "warningPopup", Prefabs.Get<MessagePopup>("WarningPopup"));
            Kit.Set(messages, "messagePopupWithButton", Prefabs.Get<MessagePopupWithButton>("MessagePopupWithButton"));
            Kit.Set(messages, "messagePopupWithButtonStar", Prefabs.Get<MessagePopupWithButton>("StarPopupWithButton"));
            Kit.Set(messages, "lifeTime", 5f);

            var console = Kit.New<DeveloperConsole>("DeveloperConsole", canvas.transform);
            var consolePanel = Kit.WireObj(console, "panel");
            Prefabs.Fill(console, consolePanel.transform);
            consolePanel.SetActive(false);
            Prefabs.Fill(run);
        }

        /// <summary>
        /// Loads every empty ScriptableObject field (an Info or a TitleAndText) from
        /// data/FOLDER/FieldName.
        /// </summary>
        private static void Infos(Component owner, string folder)
        {
            var load = typeof(Assets).GetMethod(nameof(Assets.Load));
            for (var t = owner.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly))
                {
                    if (typeof(ScriptableObject).IsAssignableFrom(field.FieldType) && field.GetValue(owner) == null)
                    {
                        var asset = load.MakeGenericMethod(field.FieldType)
                            .Invoke(null, new object[] { folder + "/" + Kit.FieldName(field.Name) });
                        field.SetValue(owner, asset);
                    }
                }
            }
        }

        private static T Panel<T>(Transform parent, string name) where T : UIPanel
        {
            var panel = Kit.New<T>(name, parent);
            Kit.WireObj(panel, "panel").SetActive(false);
            return panel;
        }

        /// <summary>A button with its hover and click sounds, wired to the method it stands for.</summary>
        private static Button Button(Transform parent, string name, Object target, string method, object arg = null)
        {
            var button = Kit.New<Button>(name, parent);
            button.gameObject.AddComponent<CustomButton>();
            Kit.OnClick(button, target, method, arg);
            return button;
        }

        /// <summary>
        /// The main camera sits on CameraController's rig; the UI camera, far above the desk,
        /// sees the hand, the mayor button and the coin.
        /// </summary>
        private static Camera Cameras()
        {
            var controller = Kit.New<CameraController>("CameraController");
            var rig = Kit.Obj("CameraRig", controller.transform);
            Kit.Set(controller, "originalTransform", Kit.Obj("OriginalTransform", rig.transform).transform);
            var main = Kit.New<Camera>("MainCamera");
            main.tag = "MainCamera";
            Kit.Set(controller, "positionPivot", main.transform);
            var pov = Kit.Wire<Camera>(controller, "povCamera");
            pov.gameObject.SetActive(false);
            // Completion speeds of 100 reach the target within a frame, so the view settles at once.
            // A held key pans 24 units (three tiles) and turns 90 degrees a second; keyboard zoom
            // (a percentage) crosses the whole range in a second.
            var values = new Dictionary<string, float>
            {
                ["moveSpeed"] = 20f, ["moveCompletionSpeed"] = 100f, ["verticalRotateSpeed"] = 90f,
                ["rotateCompletionSpeed"] = 100f, ["defVerticalAngle"] = 45f, ["zoomSpeed"] = 1f,
                ["zoomCompletionSpeed"] = 100f, ["keyboardZoomSpeed"] = 100f, ["cameraDistanceMultiplier"] = 10f,
                ["maxZoomMultiplier"] = 5f, ["horizontalRotateSpeed"] = 20f, ["minAngle"] = 20f,
                ["maxAngle"] = 80f, ["defHorizontalAngle"] = 50f
            };
            foreach (var (field, value) in values)
            {
                Kit.Set(controller, field, value);
            }

            var uiCamera = Kit.New<Camera>("UICamera");
            uiCamera.transform.position = new Vector3(0f, 1000f, 0f);
            return uiCamera;
        }

        /// <summary>The map, its generator data, structures and the build and destroy states' parts.</summary>
        private static MapManager Map(Transform canvas, Camera uiCamera)
        {
            var map = Kit.New<MapManager>("MapManager");
            Kit.Set(map, "uIcam", uiCamera);
            // The board scales to Width/20 by Height/20, so its box covers 20 cells of 8 units.
            var board = Kit.WireObj(map, "boardObject");
            var box = board.AddComponent<BoxCollider>();
            box.center = new Vector3(80f, -0.5f, 80f);
            box.size = new Vector3(160f, 1f, 160f);
            Kit.WireObj(map, "propsParent");
            Kit.Set(map, "structures", Prefabs.Structures.Select(Prefabs.Get<Structure>).ToArray());
            Kit.Set(map, "mainStructures", Prefabs.MainStructures.Select(Prefabs.Get<Structure>).ToArray());
            Kit.Set(map, "road", Prefabs.Get<Road>("Road"));
            Kit.Set(map, "generatingRules", Assets.Load<GeneratingRules>("map/Default"));
            Kit.Set(map, "grounds", new[] { Assets.Prefab("Ground") });
            Kit.Set(map, "highlightObject", Assets.Prefab("Highlight"));
            Kit.Set(map, "dustParticle", Assets.Prefab("Dust"));
            Kit.Set(map, "bonusMeshes", new[] { "PositiveBonus", "NegativeBonus", "SafetyBonus" }.Select(Assets.Prefab).ToArray());
            Kit.Set(map, "shredders", new[] { "Shredder1x1", "Shredder2x1", "Shredder2x2" }.Select(Assets.Prefab).ToArray());
            Kit.Set(map, "positivePopFace", Prefabs.Get<PopFace>("PositivePopFace"));
            Kit.Set(map, "negativePopFace", Prefabs.Get<PopFace>("NegativePopFace"));
            Kit.Set(map, "notrPopFace", Prefabs.Get<PopFace>("NeutralPopFace"));
            Kit.WireObj(map, "buildUiPanel", canvas).SetActive(false);
            Kit.WireObj(map, "destroyUiPanel", canvas).SetActive(false);
            var bonusUI = Kit.Wire<BonusUIPanel>(map, "bonusUI");
            Prefabs.Fill(bonusUI);
            bonusUI.gameObject.SetActive(false);
            map.quake = Enumerable.Range(1, 4).Select(i => Kit.Clip("Quake" + i)).ToArray();
            map.Trash = Assets.Prefab("Trash");
            Prefabs.Fill(map);
            return map;
        }

        /// <summary>The deck and hand (one object: DeckManager finds HandManager beside it).</summary>
        private static void Cards(Transform canvas, Camera uiCamera, PlayerUI hud)
        {
            var deck = Kit.New<DeckManager>("Cards");
            var hand = deck.gameObject.AddComponent<HandManager>();
            Kit.Set(deck, "questCardDrawDays", 7);
            Kit.Set(deck, "startDeck", Assets.Load<StartingDeck>("game/StartingDeck"));
            Kit.Set(deck, "startRule", Assets.Load<HandStartRule>("game/HandStartRule"));
            Kit.Set(deck, "allCards", Assets.LoadAll<CardInfo>("cards").ToArray());
            Kit.Set(deck, "buildingCardPrefab", Prefabs.Get<BuildingCard>("BuildingCard"));
            Kit.Set(deck, "actionCardPrefab", Prefabs.Get<ActionCard>("ActionCard"));
            Kit.Set(deck, "crisisCardPrefab", Prefabs.Get<CrisisCard>("CrisisCard"));
            Kit.Set(deck, "roadCardPrefab", Prefabs.Get<RoadCard>("RoadCard"));
            Kit.Set(deck, "questCardPrefab", Prefabs.Get<QuestCard>("QuestCard"));
            Kit.Set(deck, "qBuildingCardPrefab", Prefabs.Get<QBuildingCard>("QBuildingCard"));
            Kit.Set(deck, "demolitionCardPrefab", Prefabs.Get<DemolitionCard>("DemolitionCard"));
            Kit.Set(deck, "endGameActionCard", Prefabs.Get<EndGameActionCard>("EndGameActionCard"));
            Kit.Set(deck, "endGameBuildingCard", Prefabs.Get<EndGameBuildingCard>("EndGameBuildingCard"));
            Kit.Set(deck, "discardToDeckCard", Assets.Prefab("DiscardToDeckCard"));
            Kit.Set(deck, "canvas", canvas.gameObject);
            Kit.WireObj(deck, "deck", canvas);
            Kit.Set(deck, "deckPos", Kit.Obj("DeckPosition", canvas).transform);
            Kit.Set(deck, "discardPos", Kit.Obj("DiscardPosition", canvas).transform);

            // The hand rests at the bottom of the UI camera's view.
            var view = uiCamera.transform;
            Kit.Set(hand, "newTurnButton", Kit.Get<Button>(hud, "nextDayButton"));
            Kit.Set(hand, "slotPrefab", Prefabs.Get<CardSlot>("CardSlot"));
            Kit.Set(hand, "handParent", Kit.Obj("HandParent", view).transform);
            foreach (var (field, x) in new[] { ("deckPos", -8f), ("pilePos", 8f) })
            {
                var place = Kit.Obj(Kit.FieldName(field), view).transform;
                place.localPosition = new Vector3(x, -4.5f, 10f);
                Kit.Set(hand, field, place);
            }
            foreach (var field in new[] { "discardButton", "destroyButton", "confirmButton", "duplicateButton" })
            {
                Kit.Wire<Button>(hand, field, canvas).gameObject.SetActive(false);
            }

            Kit.Set(hand, "UICam", uiCamera);
            Kit.Set(hand, "canvas", canvas.gameObject);
            Kit.Set(hand, "redAlertLock", Assets.Prefab("RedAlertLock"));
            foreach (var field in new[] { "highlight", "select", "xDraw", "yDraw", "zDraw", "xDiscard", "yDiscard",
                         "zDiscard", "xTransfer", "yTransfer", "zTransfer", "resize", "return", "rotate", "hide" })
            {
                Kit.Set(hand, field + "AnimTime", 0.2f);
            }

            var layout = new Dictionary<string, object>
            {
                ["maxCardCountForUI"] = 10, ["maxCardCount"] = 10, ["maxCardsDistance"] = 1.5f,
                ["minCardsDistance"] = 0.8f, ["anglePivot"] = 30f, ["angleYModifier"] = 0.1f,
                ["highlightedHeight"] = 0.5f, ["highlightedScale"] = 1.1f, ["selectedHeight"] = 0.8f,
                ["selectedScale"] = 1.2f, ["enabledHeight"] = 0.5f, ["disabledHeight"] = 0f, ["hideHeight"] = -5f,
                ["handPos"] = new Vector3(0f, -4.5f, 10f)
            };
            foreach (var (field, value) in layout)
            {
                Kit.Set(hand, field, value);
            }

            Prefabs.Fill(hand);
        }

        private static void Perks(Transform canvas, Camera uiCamera)
        {
            var perks = Kit.New<MayorPerkManager>("MayorPerkManager");
            foreach (var (field, file) in new[] { ("def", "Default"), ("road", "Road"), ("sup", "Support"),
                         ("bureaucratic", "Bureaucratic"), ("sandboxPerk", "Sandbox") })
            {
                Kit.Set(perks, field, Assets.Load<PerkInfo>("perks/" + file));
            }

            var button = Kit.Wire<MayorButton>(perks, "mayorButton", uiCamera.transform);
            button.gameObject.AddComponent<Animator>();
            button.gameObject.AddComponent<BoxCollider>();
            button.transform.localPosition = new Vector3(0f, -2.5f, 10f);
            Prefabs.Fill(button);

            // The sandbox perk's card library. Its card views act on the pointer press; a Button
            // lets the player's click reach them.
            CardViews(Panel<CardLibraryPanel>(canvas, "CardLibraryPanel"), clickable: true);
        }

        /// <summary>A panel that shows cards: its cards panel and a pooled card view of each kind.</summary>
        private static void CardViews(UIPanel panel, bool clickable = false)
        {
            Kit.WireObj(panel, "cardsPanel", panel.panel.transform);
            foreach (var field in new[] { "action", "building", "road" })
            {
                var view = Kit.Prefab(Kit.FieldName(field)).AddComponent<UICard>();
                if (clickable)
                {
                    view.gameObject.AddComponent<Button>();
                }

                Prefabs.Fill(view);
                Kit.Set(panel, field, view);
            }

            Prefabs.Fill(panel, panel.panel.transform);
        }

        /// <summary>PlayerUI: each rule's panel (money, resources, alerts …) holds that rule's texts.</summary>
        private static PlayerUI Hud(Transform canvas, RunManager run)
        {
            var ui = Kit.New<PlayerUI>("PlayerUI", canvas);
            var root = ui.transform;
            Kit.Text(ui, "townName");
            Kit.Wire<Image>(ui, "modeImage");
            Kit.Text(ui, "voteCounter");
            // The vote particles fly to the counter, whose target refreshes it.
            Kit.Wire<ParticleSystem>(run, "voteParticle", root).Reached = ui.IncreaseValue;

            var days = Group(ui, "daysPanels", "Days");
            Kit.Text(ui, "turnText", "", days);
            var next = Button(days, "NextDayButton", run, "EndTurnAndStartNew");
            Kit.Set(ui, "nextDayButton", next);
            Kit.Set(ui, "gameOverHideObjects", new[] { next.gameObject });

            var money = Group(ui, "moneyPanels", "Money");
            Kit.Text(ui, "moneyText", "", money);
            Kit.Text(ui, "officerText", "", money);

            var level = Group(ui, "levelPanels", "Level");
            Kit.Text(ui, "levelText", "", level);
            Kit.Text(ui, "populationText", "", level);

            var resourcesAndAlerts = Kit.WireObj(ui, "resourceAndAlertPanel").transform;
            var resources = Group(ui, "resourcePanels", "Resources", resourcesAndAlerts);
            foreach (var name in new[] { "water", "ele", "env", "safety" })
            {
                Kit.Text(ui, name + "Text", "", resources);
                Kit.Wire<Image>(ui, name + "Image", resources);
            }

            var alerts = Group(ui, "alertPanels", "Alerts", resourcesAndAlerts);
            // Each red alert light: child 0 the permanent mark, child 1 the spinning core.
            ui.redAlerts = Enumerable.Range(0, 10).Select(_ =>
            {
                var light = Kit.New<Image>("RedAlert", alerts);
                Kit.Obj("Permanent", light.transform);
                Kit.Obj("Core", light.transform);
                return light;
            }).ToArray();

            // Left active: each set's score group shows when QuestManager's set is unlocked.
            var scores = Kit.WireObj(ui, "questScoresPanel");
            foreach (var (group, name) in new[] { ("eduScores", "edu"), ("indScores", "ind"), ("tourScores", "tour") })
            {
                var panel = Kit.WireObj(ui, group, scores.transform);
                Kit.Text(ui, name + "Text", "", panel.transform);
                Kit.Wire<Image>(ui, name + "Image", panel.transform);
                panel.SetActive(false);
            }

            var trouble = Group(ui, "troubleMeterPanels", "TroubleMeter");
            // The meter's fill shows the troubles so far: none at the start.
            Kit.Wire<Image>(ui, "troubleMeter", trouble).fillAmount = 0f;
            Kit.WireObj(ui, "troubleIndicator", trouble);
            Kit.WireObj(ui, "nextTroubleIcon", trouble).SetActive(false);
            Kit.Set(ui, "troubleMeterSeparators", Enumerable.Range(0, 15)
                .Select(_ => Kit.New<Image>("Separator", trouble).gameObject).ToArray());
            CityEvents(root);

            var deck = Group(ui, "deckPanels", "Deck");
            foreach (var (type, info, file) in new[] { (typeof(DeckButton), "deckInfo", "Deck"), (typeof(PileButton), "discardInfo", "Pile") })
            {
                var button = Kit.Obj(type.Name, deck).AddComponent(type);
                Kit.Set(button, "text", Assets.Load<TitleAndText>("hud/" + file));
                Kit.Text(ui, info, "", button.transform);
            }

            Kit.Text(ui, "drawCardCountInfo", "", deck);
            // Hovering a count shows what it is.
            foreach (var (field, file) in new[] { ("turnText", "Day"), ("moneyText", "Money"), ("officerText", "Officers"),
                         ("populationText", "Population"), ("waterText", "Water"), ("eleText", "Electricity"),
                         ("envText", "Environment"), ("safetyText", "Safety") })
            {
                var info = Kit.Get<TMP_Text>(ui, field).gameObject.AddComponent<BasicInfoUI>();
                Kit.Set(info, "text", Assets.Load<TitleAndText>("hud/" + file));
            }

            var enlarge = Group(ui, "enlargePanels", "Enlarge");
            Kit.Text(ui, "mapEnlargeCount", "", enlarge);

            var stars = Kit.WireObj(ui, "starsParent");
            ui.stars = Enumerable.Range(0, 5).Select(_ => Kit.New<Image>("Star", stars.transform)).ToArray();
            Kit.WireObj(ui, "starParticleParent", stars.transform);
            // Hovering the stars shows the star quest, its progress and its reward.
            stars.AddComponent<StarQuestInfoUI>();
            Tooltips(canvas);
            foreach (var field in new[] { "ele", "water", "safety", "env", "edu" })
            {
                Kit.Set(ui, field, new[] { Kit.Clip(Kit.FieldName(field) + "Gain"), Kit.Clip(Kit.FieldName(field) + "Lose") });
            }

            Kit.Set(ui, "gainColor", Color.green);
            Kit.Set(ui, "loseColor", Color.red);
            Prefabs.Fill(ui);
            return ui;
        }

        /// <summary>
        /// The HUD's icon rows: upgrades and festivals, then disasters. An icon shows its event's
        /// countdown; a solvable disaster's icon opens DisasterHandlePanel when clicked. There are
        /// slots for every upgrade, festival and trouble at once, and for every disaster.
        /// </summary>
        private static void CityEvents(Transform hud)
        {
            var panel = Kit.New<CityEventsPanel>("CityEventsPanel", hud);
            foreach (var (field, count) in new[] { ("icons", 110), ("disasterIcons", 40) })
            {
                var icons = Enumerable.Range(0, count).Select(_ =>
                {
                    var icon = Kit.New<CityEventUI>(Kit.FieldName(field).TrimEnd('s'), panel.transform);
                    Prefabs.Fill(icon);
                    icon.gameObject.SetActive(false);
                    return icon;
                }).ToArray();
                Kit.Set(panel, field, icons);
            }
        }

        /// <summary>The hover tooltips: a text box and a card box for the object under the pointer.</summary>
        private static void Tooltips(Transform canvas)
        {
            var tooltips = Kit.New<PointerInfoController>("PointerInfoController", canvas);
            tooltips.graphicRaycaster = canvas.gameObject.AddComponent<GraphicRaycaster>();
            // The scene's own EventSystem (made with the persistent managers): EventSystem.current
            // is still empty while the scene is being built.
            tooltips.eventSystem = Object.FindObjectsOfType<UnityEngine.EventSystems.EventSystem>().Single();
            var text = Kit.Wire<PointerInfoBox>(tooltips, "pointerInfoBox");
            Kit.Text(text, "contextField");
            Prefabs.Fill(text);
            var cards = Kit.Wire<PointerCardInfoBox>(tooltips, "pointerCardInfoBox");
            foreach (var field in new[] { "buildings", "actions", "roads" })
            {
                var card = Kit.New<UICard>(Kit.FieldName(field), cards.transform);
                Prefabs.Fill(card);
                Kit.Set(cards, field, new[] { card });
            }

            Prefabs.Fill(cards);
        }

        /// <summary>One panel object for a rule, listed in PlayerUI's array field of that rule.</summary>
        private static Transform Group(PlayerUI ui, string field, string name, Transform parent = null)
        {
            var panel = Kit.Obj(name, parent != null ? parent : ui.transform);
            Kit.Set(ui, field, new[] { panel });
            return panel.transform;
        }

        private static void Panels(Transform canvas, RunManager run, PlayerUI hud, Camera uiCamera)
        {
            var ui = Kit.New<UIManager>("UIManager");
            Kit.Set(ui, "uiAnimTime", 0.3f);
            Kit.Set(ui, "uiCam", uiCamera);
            Kit.Set(ui, "playerUI", hud.gameObject);
            Kit.WireObj(ui, "background", canvas).SetActive(false);
            // The gamepad glyphs: ending the day, the HUD navigation and the hand's two ends.
            Kit.Set(ui, "uiGamepadButtons", new[]
            {
                (Kit.Get<Button>(hud, "nextDayButton").transform, "UIControls.Enter"),
                (hud.transform, "UIControls.PlayerUINavigationKey"),
                (uiCamera.transform, "GamepadInputs.Left"), (uiCamera.transform, "GamepadInputs.Right")
            }.Select(g => MenuScene.Glyph(g.Item1, g.Item2)).ToList());

            var pause = Panel<PausePanel>(canvas, "PausePanel");
            var content = pause.panel.transform;
            Kit.Text(pause, "versionText", "", content);
            pause.firstSelectedObject = Button(content, "Continue", pause, "Continue").gameObject;
            Kit.Set(pause, "abandonRun", Button(content, "AbandonRun", pause, "AbandonRun"));
            var restart = Button(content, "Restart", pause, "Restart");
            restart.gameObject.SetActive(false);
            Kit.Set(pause, "restart", restart);
            Button(content, "MainMenu", pause, "MainMenu");
            Button(content, "StorePage", pause, "StorePage");
            // UIManager's link openers are static: no scene event reaches them, so these buttons
            // stand in for their missing callers.
            foreach (var (name, method) in new[] { ("Feedback", "OpenLinkTree"), ("Wiki", "OpenWiki") })
            {
                Kit.New<Button>(name, content).onClick.AddPersistentListener(typeof(UIManager), null, method, null);
            }

            Button(content, "Quit", pause, "Quit");
            ui.pauseMenu = pause;
            // The pause menu's settings, and the controls help they open; Back (as Escape) goes
            // to the panel each was opened from.
            var controls = MenuScene.Controls(canvas);
            var settings = MenuScene.Settings(canvas, pause, controls);
            settings.basePanel = pause;
            Button(content, "Settings", pause, "OpenPanel", settings);
            foreach (var panel in new UIPanel[] { settings, controls })
            {
                Kit.OnClick(MenuScene.NewButton(panel.panel.transform, "Back", "back"), ui, "OnEscapeKey");
            }

            var navigation = Panel<PlayerUINavigationPanel>(canvas, "PlayerUINavigationPanel");
            navigation.dontHidePlayerUI = true;
            navigation.bgActive = false;
            Kit.Set(navigation, "_selectables", new List<Selectable> { Kit.Get<Button>(hud, "nextDayButton") }
                .Concat(hud.GetComponentsInChildren<Selectable>().Where(s => s is not UnityEngine.UI.Button)).ToList());

            // The deck and pile buttons show their cards here.
            CardViews(Panel<DeckInspectPanel>(canvas, "DeckInspectPanel"));

            // The pick panel shows over the map with the HUD: three choice views, clicked to take.
            var pick = Panel<CardPickPanel>(canvas, "CardPickPanel");
            Kit.Set(pick, "choices", Enumerable.Range(1, 3).Select(i =>
            {
                var choice = Kit.New<UICard>("Choice" + i, pick.panel.transform);
                choice.gameObject.AddComponent<Button>();
                Prefabs.Fill(choice);
                return choice;
            }).ToArray());

            var handle = Panel<DisasterHandlePanel>(canvas, "DisasterHandlePanel");
            handle.dontHidePlayerUI = true;
            foreach (var field in new[] { "officerButton", "resourceButton" })
            {
                Kit.New<TMP_Text>("Text", Kit.Wire<Button>(handle, field, handle.panel.transform).transform);
            }

            Prefabs.Fill(handle, handle.panel.transform);

            var tutorial = Panel<VideoTutorialPanel>(canvas, "VideoTutorialPanel");
            Prefabs.Fill(tutorial, tutorial.panel.transform);
            Kit.OnClick(Kit.Get<Button>(tutorial, "okButton"), ui, "OnEscapeKey");

            var end = Panel<EndGameScreenPanel>(canvas, "EndGameScreenPanel");
            Kit.Set(end, "ends", new[] { "E", "I", "T" }.Select(s => Assets.Load<EndScreenText>("game/ends/" + s)).ToList());
            Prefabs.Fill(end, end.panel.transform);
            // The run goes on after the win screen until a normal game over.
            end.firstSelectedObject = Button(end.panel.transform, "Continue", ui, "OnEscapeKey").gameObject;
            Kit.Set(run, "winInfoPanel", end);

            var over = Panel<GameOverPanel>(canvas, "GameOverPanel");
            Infos(over, "game/gameover");
            Kit.Set(over, "cardUnlockInfo", Prefabs.Get<CardUnlockInfo>("CardUnlockInfo"));
            Kit.Set(over, "iconUnlockInfo", Prefabs.Get<IconUnlockInfo>("IconUnlockInfo"));
            Kit.Set(over, "_leaderboardPanel", MenuScene.Leaderboard(canvas));
            var results = over.panel.transform;
            // The reason, unlock and score-submit groups stay hidden until SetScores or
            // CheckForUnlocks turn them on.
            var reasons = Kit.WireObj(over, "reasonPanel", results);
            Kit.Text(over, "reasonsHeader", "", reasons.transform);
            Kit.Text(over, "reasonsText", "", reasons.transform);
            var unlocks = Kit.WireObj(over, "unlocksPanel", results);
            Kit.Text(over, "unlocksHeader", "", unlocks.transform);
            Kit.Set(over, "unlocksParent", Kit.Obj("UnlocksParent", unlocks.transform).transform);
            var submit = Kit.WireObj(over, "scoreSubmitPanel", results);
            Kit.Text(over, "submitHighScore", "", submit.transform);
            Kit.Set(over, "submitButton", Button(submit.transform, "SubmitButton", over, "SubmitScore").gameObject);
            foreach (var group in new[] { reasons, unlocks, submit })
            {
                group.SetActive(false);
            }

            over.firstSelectedObject = Button(results, "MainMenu", pause, "MainMenu").gameObject;
            Button(results, "Restart", pause, "Restart");
            Button(results, "Leaderboard", over, "SwitchActive");
            Prefabs.Fill(over, results);

            var coin = Kit.New<CoinFlipPanel>("CoinFlipPanel", uiCamera.transform);
            var coinObject = Kit.WireObj(coin, "coin");
            coinObject.AddComponent<Animator>();
            coinObject.transform.localPosition = new Vector3(0f, 0f, 10f);
            // Left active: CoinFlipPanel.Awake finds the button with GetComponentInChildren. The
            // coin and the mayor button sit on the default layer, so the map's card raycast
            // passes them by.
            Kit.New<FlipCoinButtonHandler>("CoinButton", coinObject.transform).gameObject.AddComponent<BoxCollider>();
            Kit.Set(coin, "coinFlipAnimationTime", 1f);
            Prefabs.Fill(coin);
        }

        /// <summary>
        /// Desk props around the board, the walkers and cars that fill the streets, and the city's
        /// ambient sound.
        /// </summary>
        private static void Environment(MapManager map)
        {
            var environment = Kit.New<EnvironmentManager>("EnvironmentManager");
            var desk = Kit.Get<GameObject>(map, "propsParent").transform;
            Kit.Set(environment, "unlockProps", Enumerable.Range(1, 3).Select(i => Kit.Obj("UnlockProp", desk)).ToArray());
            Kit.Set(environment, "chairs", new[] { Kit.Obj("Chair", desk), Kit.Obj("Chair", desk) });
            // Props go once the map grows past these sizes, the nearest first.
            foreach (var (prop, size) in new[] { ("mug", 20), ("phone", 25), ("cookie", 25), ("coin", 30), ("rocket", 35),
                         ("drill", 35), ("pen", 40), ("globe", 45), ("chairs", 50) })
            {
                Kit.Set(environment, prop + "SizeLimit", new Vector2Int(size, size));
            }

            Kit.Set(environment, "cars", new List<Car> { Prefabs.Get<Car>("Car") });
            Kit.Set(environment, "humans", new List<Human> { Prefabs.Get<Human>("Human") });
            Kit.Set(environment, "rareHumans", new List<Human> { Prefabs.Get<Human>("RareHuman") });
            Kit.Set(environment, "bus", Prefabs.Get<Car>("Bus"));
            Prefabs.Fill(environment, desk);

            // Quiet in a village; louder as the city levels up.
            var ambience = Kit.New<AudioSource>("Ambience", environment.transform);
            ambience.clip = Kit.Clip("CityAmbience", 60f);
            ambience.loop = true;
            Kit.Set(ambience.gameObject.AddComponent<EnvironmentAudioSource>(), "levels", new List<EnvSound>
            {
                new() { active = false }, new() { active = true, volumeMultiplier = 0.5f },
                new() { active = true, volumeMultiplier = 0.8f }, new() { active = true, volumeMultiplier = 1f }
            });
            DeskProps(environment, desk);
        }

        /// <summary>
        /// The desk props the player clicks, each with an Animator and its clip: the mug and pen
        /// play their animation, the globe turns, the chairs step between two states, the phone
        /// skips the music and paints its screen, the cookie is bitten in three stages and comes
        /// back, the snow globe's glass follows the electricity, and the cat shows on half the days.
        /// </summary>
        private static void DeskProps(EnvironmentManager environment, Transform desk)
        {
            Prop<MainProp>(Kit.Get<GameObject>(environment, "mug"));
            Prop<MainProp>(Kit.Get<GameObject>(environment, "pen"));
            Prop<MainPropRotate>(Kit.Get<GameObject>(environment, "globe"));
            foreach (var chair in Kit.Get<GameObject[]>(environment, "chairs"))
            {
                Prop<MainPropDoubleState>(chair, ("StartState", "isState1", "State1"), ("State1", "isState2", "State2"),
                    ("State2", "isState1", "State1"));
            }

            var phone = Prop<Phone>(Kit.Get<GameObject>(environment, "phone"));
            Kit.Wire<Image>(phone, "panel");
            Kit.Set(phone, "colors", new List<Color> { Color.red, Color.green, Color.cyan, Color.yellow });

            var cookie = Prop<MainPropLinearProgress>(Kit.Get<GameObject>(environment, "cookie"),
                ("StartState", "isState1", "State1"), ("State1", "isState2", "State2"), ("State2", "isState3", "State3"),
                ("State3", "isStartState", "StartState"));
            cookie.particle = Kit.Prefab("Crumbs");
            cookie.particle.AddComponent<ParticleSystem>();
            cookie.particleSpawnPoint = Kit.Obj("ParticleSpawnPoint", cookie.transform);
            cookie.counttime = 5f;
            // Each bite's animation drops crumbs at the cookie.
            foreach (var bite in new[] { "State1", "State2", "State3" })
            {
                cookie.GetComponent<Animator>().AddEvent(bite, "SpawnParticle");
            }

            var snowGlobe = Prop<SnowGlobeProp>(Kit.Obj("SnowGlobe", desk));
            // Its click animation lets the snow fall.
            snowGlobe.GetComponent<Animator>().AddEvent("Prop_Anim", "ParticlePlay");
            var glass = Kit.WireObj(snowGlobe, "glass").AddComponent<Animator>();
            States(glass, ("StartState", "isState1", "State1"), ("StartState", "isState2", "State2"),
                ("State1", "isState2", "State2"), ("State2", "isState1", "State1"));
            Prefabs.Fill(snowGlobe);

            Kit.WireObj(Kit.New<CatProp>("CatProp", desk), "cat").SetActive(false);
        }

        private static T Prop<T>(GameObject prop, params (string from, string parameter, string to)[] transitions)
            where T : MonoBehaviour
        {
            States(prop.AddComponent<Animator>(), transitions);
            var component = prop.AddComponent<T>();
            Kit.Set(component, "clip", Kit.Clip(prop.name + "Click"));
            return component;
        }

        /// <summary>The Animator's controller: its first state and its bool transitions.</summary>
        private static void States(Animator animator, params (string from, string parameter, string to)[] transitions)
        {
            animator.Play("StartState");
            foreach (var (from, parameter, to) in transitions)
            {
                animator.AddTransition(from, parameter, to);
            }
        }
    }
}
