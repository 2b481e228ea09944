using System.Collections.Generic;
using System.Linq;
using Managers;
using ModeSystem;
using ScriptableObjects;
using TMPro;
using UI;
using UI.Panels;
using UI.UIPanels;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The main menu: MainMenuManager, its panels and the buttons wired to it. Each panel script sits
    /// on an always active object (StartGamePanel and ControlsPanel need their Start before the first
    /// open) and shows or hides its child Panel.
    /// </summary>
    public static class MenuScene
    {
        public static void Build()
        {
            Assets.RegisterPrefab("ModeButton", ModeButtonPrefab);

            var menu = Kit.New<MainMenuManager>("MainMenuManager");
            var root = menu.transform;
            // GameManager runs Escape only while the active interface isActive and Pause only while it
            // is not (UIManager: true while a panel is open, false on the bare HUD, where Pause opens
            // the pause menu). The menu always shows a panel and has no pause menu, and its
            // OnInputModuleChanged restores the gamepad selection only when isActive: so true.
            // Escape goes back a panel; Pause does nothing here.
            menu.isActive = true;

            Kit.Text(menu, "version");
            Kit.Text(menu, "highScore");
            Kit.Set(menu, "highScoreText", Assets.Load<TitleAndText>("menu/HighScore"));
            var tips = Assets.LoadAll<TitleAndText>("menu/tips");
            Kit.Set(menu, "tips", tips);
            // Left empty: Play() puts a random tip there, in the language chosen by then.
            Kit.Text(menu, "tipsText");

            var main = Panel<BasicPanel>(root, "MainPanel", "menu_title");
            menu.mainPanel = main;
            menu.activePanel = main;
            main.panel.SetActive(true);
            var startGame = StartGame(menu);
            var controls = Controls(root);
            var settings = Settings(root, menu, controls);
            var credits = Panel<BasicPanel>(root, "CreditsPanel", "credits_title");
            Label(credits.panel.transform, "Text", "credits_text");
            var leaderboard = Leaderboard(root);

            Kit.WireObj(menu, "menuRaycastBlocker").SetActive(false);
            var loading = Kit.WireObj(menu, "loadingScreen");
            Label(loading.transform, "Text", "loading");
            loading.SetActive(false);

            var glyphs = new List<UIGamepadButton>();
            var mainButtons = new[] { ("_play", "menu_play"), ("_settings", "menu_settings"), ("_credits", "menu_credits"),
                ("_leaderboard", "menu_leaderboard"), ("_quit", "menu_quit") };
            foreach (var (field, id) in mainButtons)
            {
                var button = Kit.Wire<Button>(menu, field, main.panel.transform);
                Dress(button, id);
                glyphs.Add(Glyph(button.transform, "MainMenuWorldCanvas." + Kit.FieldName(field)));
            }

            Kit.Set(menu, "uiGamepadButtons", glyphs);
            main.firstSelectedObject = Kit.Get<Button>(menu, "_play").gameObject;
            Kit.OnClick(Kit.Get<Button>(menu, "_play"), menu, "PlayButton");
            Kit.OnClick(Kit.Get<Button>(menu, "_settings"), menu, "OpenPanel", settings);
            Kit.OnClick(Kit.Get<Button>(menu, "_credits"), menu, "OpenPanel", credits);
            Kit.OnClick(Kit.Get<Button>(menu, "_leaderboard"), menu, "OpenPanel", leaderboard);
            Kit.OnClick(Kit.Get<Button>(menu, "_quit"), menu, "Quit");
            // Held until the leaderboards are downloaded, so the panel opens on a loaded board 0.
            var delay = Kit.Get<Button>(menu, "_leaderboard").gameObject.AddComponent<DelayedButtonActivator>();
            Kit.Set(delay, "_waitLeaderboardDownload", true);

            Back(menu, startGame, main);
            Back(menu, settings, main);
            Back(menu, credits, main);
            Back(menu, leaderboard, main);
            Back(menu, controls, settings);
        }

        /// <summary>A gamepad glyph: its sprite is named after the key it stands for.</summary>
        public static UIGamepadButton Glyph(Transform parent, string key)
        {
            var glyph = Kit.New<UIGamepadButton>("UiGamepadButtons", parent);
            glyph.gameObject.AddComponent<Image>().sprite = Kit.Sprite(key);
            return glyph;
        }

        /// <summary>A text whose LocalizeUI takes it from the TextTable.</summary>
        public static TMP_Text Label(Transform parent, string name, string id)
        {
            var text = Kit.New<TMP_Text>(name, parent);
            text.gameObject.AddComponent<LocalizeUI>().id = id;
            return text;
        }

        /// <summary>Hover and click sounds and a localized label.</summary>
        private static Button Dress(Button button, string id)
        {
            button.gameObject.AddComponent<CustomButton>();
            Label(button.transform, "Text", id);
            return button;
        }

        public static Button NewButton(Transform parent, string name, string id)
        {
            return Dress(Kit.New<Button>(name, parent), id);
        }

        /// <summary>The panel script on an active object named name; its child Panel is shown on open.</summary>
        public static T Panel<T>(Transform parent, string name, string titleId) where T : UIPanel
        {
            var panel = Kit.New<T>(name, parent);
            var content = Kit.WireObj(panel, "panel");
            Label(content.transform, "Title", titleId);
            content.SetActive(false);
            return panel;
        }

        private static void Back(MainMenuManager menu, UIPanel panel, UIPanel to)
        {
            var back = NewButton(panel.panel.transform, "Back", "back");
            Kit.OnClick(back, menu, "OpenPanel", to);
            if (panel.firstSelectedObject == null)
            {
                panel.firstSelectedObject = back.gameObject;
            }
        }

        private static StartGamePanel StartGame(MainMenuManager menu)
        {
            var panel = Panel<StartGamePanel>(menu.transform, "StartGamePanel", "start_title");
            menu.startGamePanel = panel;
            var content = panel.panel.transform;
            var field = Kit.Wire<TMP_InputField>(panel, "textField", content);
            field.onValueChanged.AddPersistentListener(typeof(StartGamePanel), panel, "InputFieldStringChangedEvent", null);
            field.onEndEdit.AddPersistentListener(typeof(StartGamePanel), panel, "InputFieldChangedEvent", null);
            Kit.Text(panel, "modeName", "", content);
            Kit.Text(panel, "modeDesc", "", content);
            Kit.Wire<Image>(panel, "modeImage", content);
            Kit.Set(panel, "buttonsParent", Kit.Obj("ButtonsParent", content).transform);
            Kit.Set(panel, "modeButton", Assets.Prefab("ModeButton").GetComponent<ModeButton>());
            foreach (var rule in new[] { "res", "officer", "money", "alert", "tm", "map", "enlarge", "card" })
            {
                Label(Kit.Text(panel, rule, "", content).transform, "Header", "rule_" + rule);
            }

            Kit.Set(panel, "fakeMods", Assets.LoadAll<GameMode>("menu/soon"));
            CustomMode(Kit.Wire<CustomModPanel>(panel, "_customModPanel", content));
            var play = Kit.Wire<Button>(panel, "playButton", content);
            Dress(play, "start_play").interactable = false;
            Kit.OnClick(play, menu, "Play");
            return panel;
        }

        /// <summary>The custom mode's editor: a digits-only field per value (two digits, 0-99) and the trouble meter toggle.</summary>
        private static void CustomMode(CustomModPanel custom)
        {
            Label(custom.transform, "Text", "custom_mode");
            var digits = ScriptableObject.CreateInstance<TMP_DigitValidator>();
            foreach (var field in new[] { "startingResources", "startingOfficer", "startingMaxMoney", "redAlertLimit",
                "meterLength", "cardDrawCount", "mapSizeX", "mapSizeY", "enlargeSizeX", "enlargeSizeY" })
            {
                var input = Kit.Wire<TMP_InputField>(custom, field);
                input.inputValidator = digits;
                input.characterLimit = 2;
            }

            Kit.Wire<Toggle>(custom, "troubleMeterActive");
            custom.gameObject.SetActive(false);
        }

        /// <summary>Child 0 the label, 2 the lock image, 3 the coming-soon label (StartGamePanel.Start).</summary>
        private static GameObject ModeButtonPrefab()
        {
            var prefab = Kit.Prefab("ModeButton");
            prefab.AddComponent<ModeButton>();
            prefab.AddComponent<CustomButton>();
            Kit.New<TMP_Text>("Text", prefab.transform);
            Kit.New<Image>("Image", prefab.transform);
            Kit.New<Image>("Lock", prefab.transform);
            Label(prefab.transform, "ComingSoon", "coming_soon").gameObject.SetActive(false);
            return prefab;
        }

        /// <summary>
        /// The settings panel (menu and pause menu); its Controls button calls opener.OpenPanel(controls)
        /// and controls goes back to it. Back buttons are left to the caller.
        /// </summary>
        public static SettingsPanel Settings(Transform parent, Object opener, ControlsPanel controls)
        {
            var panel = Panel<SettingsPanel>(parent, "SettingsPanel", "settings_title");
            var content = panel.panel.transform;
            var languages = System.Enum.GetNames(typeof(Enums.Language)).Where(l => l != "Other").ToList();
            Dropdown(panel, "languageDropdown", languages);
            // The quality names come from the TextTable; the languages keep their own names.
            var quality = Dropdown(panel, "qualityDropdown", new List<string> { "Low", "Medium", "High" });
            quality.gameObject.AddComponent<LocalizeDropdown>().Ids = new List<string> { "quality_low", "quality_medium", "quality_high" };
            foreach (var field in new[] { "volume", "sfx", "music", "mouseSens" })
            {
                var slider = Particle<SettingsSlider>(panel, field);
                Kit.Set(slider, "slider", slider.gameObject.AddComponent<Slider>());
            }

            foreach (var field in new[] { "tutorial", "performanceMode", "windowedMode" })
            {
                var toggle = Particle<SettingsToggle>(panel, field);
                Kit.Set(toggle, "toggle", toggle.gameObject.AddComponent<Toggle>());
            }

            panel.firstSelectedObject = Kit.Get<SettingsDropdown>(panel, "languageDropdown").gameObject;
            Kit.OnClick(NewButton(content, "ResetTutorials", "settings_reset_tutorials"), panel, "ResetTutorials");
            Kit.OnClick(NewButton(content, "Controls", "settings_controls"), opener, "OpenPanel", controls);
            controls.basePanel = panel;
            return panel;
        }

        /// <summary>The controls help panel: a keyboard and a gamepad page. No back button.</summary>
        public static ControlsPanel Controls(Transform parent)
        {
            var controls = Panel<ControlsPanel>(parent, "ControlsPanel", "controls_title");
            foreach (var (field, id) in new[] { ("_keyboard", "controls_keyboard"), ("_gamepad", "controls_gamepad") })
            {
                var page = Kit.WireObj(controls, field, controls.panel.transform);
                page.AddComponent<TMP_Text>();
                page.AddComponent<LocalizeUI>().id = id;
            }

            return controls;
        }

        /// <summary>A settings control: the control itself on the object, its header as a child.</summary>
        private static T Particle<T>(SettingsPanel panel, string field) where T : SettingsParticle
        {
            var particle = Kit.Wire<T>(panel, field, panel.panel.transform);
            Kit.Set(particle, "header", Label(particle.transform, "Header", "settings_" + field));
            return particle;
        }

        private static TMP_Dropdown Dropdown(SettingsPanel panel, string field, List<string> options)
        {
            var particle = Particle<SettingsDropdown>(panel, field);
            var dropdown = particle.gameObject.AddComponent<TMP_Dropdown>();
            dropdown.AddOptions(options);
            Kit.Set(particle, "dropdown", dropdown);
            return dropdown;
        }

        /// <summary>A leaderboard panel over every mode (menu, and GameOverPanel's). No back button.</summary>
        public static LeaderboardPanel Leaderboard(Transform parent)
        {
            Assets.RegisterPrefab("UserPanel", () => UserPanel(Kit.Prefab("UserPanel")).gameObject);
            Assets.RegisterPrefab("Separator", () =>
            {
                var separator = Kit.Prefab("Separator");
                separator.AddComponent<Image>();
                return separator;
            });
            var panel = Panel<LeaderboardPanel>(parent, "LeaderboardPanel", "leaderboard_title");
            var content = panel.panel.transform;
            Kit.Set(panel, "_gameModes", PersistentScene.Modes().ToArray());
            var buttons = new ModeLeaderboardButton[9];
            for (var i = 0; i < buttons.Length; i++)
            {
                buttons[i] = Kit.New<ModeLeaderboardButton>("Buttons", content);
                buttons[i].Button = buttons[i].gameObject.AddComponent<Button>();
                buttons[i].gameObject.AddComponent<CustomButton>();
                buttons[i].TextObj = Kit.New<TMP_Text>("TextObj", buttons[i].transform);
            }

            Kit.Set(panel, "_buttons", buttons);
            Kit.Set(panel, "_usersParent", Kit.Obj("UsersParent", content).transform);
            Kit.Set(panel, "_userPanel", Assets.Prefab("UserPanel").GetComponent<LeaderboardUserPanel>());
            Kit.Set(panel, "_separator", Assets.Prefab("Separator"));
            var own = Kit.WireObj(panel, "_activeUserPanel", content);
            Kit.Set(panel, "_activeUser", UserPanel(Kit.Obj("ActiveUser", own.transform)));
            return panel;
        }

        private static LeaderboardUserPanel UserPanel(GameObject row)
        {
            var user = row.AddComponent<LeaderboardUserPanel>();
            foreach (var field in new[] { "_rank", "_name", "_score" })
            {
                Kit.Wire<TMP_Text>(user, field);
            }

            Kit.Wire<Image>(user, "_background");
            Kit.Wire<Image>(user, "_profilePic");
            return user;
        }
    }
}
