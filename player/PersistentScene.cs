using System;
using System.Collections.Generic;
using System.Linq;
using Managers;
using ModeSystem;
using ScriptableObjects;
using Steamworks;
using Steamworks.NET;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// The managers that sit in every scene. The persistent ones keep the first instance (their own
    /// Awake marks it DontDestroyOnLoad and destroys later copies); SoundManager, InputManager,
    /// CursorManager and the EventSystem are made anew with each scene.
    /// </summary>
    public static class PersistentScene
    {
        public static void Orders()
        {
            // StartGamePanel.Start reads GameManager.customMode and the xp that GameManager.Start
            // loads into ProgressionManager, so GameManager starts first.
            StandIn.Engine.SetExecutionOrder(typeof(GameManager), -100);
            // SettingsManager.Start localizes every ILocalize; MainMenuManager.Localize reads the
            // save that GameManager.Start has just made.
            StandIn.Engine.SetExecutionOrder(typeof(SettingsManager), -90);
            // SoundManager.Start re-reads the volumes that SettingsManager.Start writes on a first run.
            StandIn.Engine.SetExecutionOrder(typeof(SoundManager), -80);
        }

        /// <summary>Every GameMode asset in data/modes, by id (the first one is selected first).</summary>
        public static List<GameMode> Modes()
        {
            return Assets.LoadAll<GameMode>("modes").OrderBy(m => m.id).ToList();
        }

        public static void Build()
        {
            var modes = Modes();

            var game = Kit.New<GameManager>("GameManager");
            game.gameModes = modes;
            Kit.Set(game, "_customMode", modes.First(m => m.customizable));

            Kit.New<SettingsManager>("SettingsManager");
            Kit.Set(Kit.New<LocalizationManager>("LocalizationManager"), "table", Assets.Load<TextTable>("text/TextTable"));
            Kit.Set(Kit.New<ProgressionManager>("ProgressionManager"), "metaUnlockList",
                Assets.Load<MetaUnlockList>("meta/MetaUnlockList"));

            // The Steam object: a duplicate goes with its SteamLeaderboardManager; the achievement
            // manager is a child that detaches itself in Awake.
            var steam = Kit.New<SteamManager>("SteamManager");
            Kit.Set(steam.gameObject.AddComponent<SteamLeaderboardManager>(), "_gameModes", modes.ToArray());
            Kit.New<SteamAchievementManager>("SteamAchievementManager", steam.transform);

            BuildSound();
            Kit.New<InputManager>("InputManager");
            var cursor = Kit.New<CursorManager>("CursorManager");
            Kit.Set(cursor, "softwareCursor", (RectTransform)Kit.Obj("SoftwareCursor", cursor.transform).transform);
            Kit.New<EventSystem>("EventSystem");
        }

        private static void BuildSound()
        {
            var sound = Kit.New<SoundManager>("SoundManager");
            sound.gameObject.AddComponent<AudioSource>();
            Kit.Wire<AudioSource>(sound, "sourceSample");
            Kit.Wire<AudioSource>(sound, "sfxSource");
            Kit.Set(sound, "musicTransitionTime", 2f);
            Kit.Set(sound, "backgroundMusics", new[] { Kit.Clip("Music1", 180f), Kit.Clip("Music2", 180f) });
            sound.errorSound = Kit.Clip("Error");
            sound.buttonClick = Kit.Clip("Click");
            sound.buttonInspect = Kit.Clip("Inspect");
            sound.shredder = Kit.Clip("Shredder");
            foreach (var field in new[] { "playCard", "discardCard", "destroyCard", "drawCard" })
            {
                Kit.Set(sound, field, Kit.Clip(Kit.FieldName(field)));
            }
        }
    }
}
