// Prefab assets of the game scene: cards, card slot, map structures and tiles, popups, walkers and vehicles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AnimScripts;
using CardSystem;
using CardSystem.Cards;
using Environment;
using Enums;
using Events;
using GridSystem.Structures;
using Props;
using TMPro;
using UI;
using UI.UIParticles;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Prefabs
    {
        /// <summary>MapManager.structures in this order: a structure's id is its index, so only append.</summary>
        public static readonly string[] Structures =
        {
            "TownHall", "CityHall", "Capitol", "Road", "Tree", "Rock",
            "House", "Block", "Plant", "Park", "Tower", "Monument", "Tesla"
        };

        /// <summary>MapManager.mainStructures: one more main building per MainBuilding unlock.</summary>
        public static readonly string[] MainStructures = { "TownHall", "CityHall", "Capitol" };

        public static void Register()
        {
            Card<BuildingCard>("BuildingCard");
            Card<ActionCard>("ActionCard");
            Card<CrisisCard>("CrisisCard");
            Card<RoadCard>("RoadCard");
            Card<QuestCard>("QuestCard");
            Card<QBuildingCard>("QBuildingCard");
            Card<DemolitionCard>("DemolitionCard");
            Card<EndGameActionCard>("EndGameActionCard");
            Card<EndGameBuildingCard>("EndGameBuildingCard");
            Assets.RegisterPrefab("CardSlot", CardSlot);
            Assets.RegisterPrefab("DiscardToDeckCard", () => Plain("DiscardToDeckCard"));
            Assets.RegisterPrefab("RedAlertLock", () => Plain("RedAlertLock"));
            // The target of the cards' calls to CustomEvents' instance methods.
            Assets.RegisterPrefab("CustomEvents", () =>
            {
                var prefab = Kit.Prefab("CustomEvents");
                prefab.AddComponent<CustomEvents>();
                return prefab;
            });

            foreach (var name in Structures)
            {
                Assets.RegisterPrefab(name, () => Structure(name));
            }

            Assets.RegisterPrefab("Ground", () => Plain("Ground"));
            Assets.RegisterPrefab("Highlight", () => Plain("Highlight"));
            foreach (var name in new[] { "PositiveBonus", "NegativeBonus", "SafetyBonus", "Trash", "Dust", "FireEffect" })
            {
                Assets.RegisterPrefab(name, () => Plain(name));
            }

            // DestroyMapState plays "ShredderAnim" on each: 1x1, 2x1, 2x2.
            foreach (var name in new[] { "Shredder1x1", "Shredder2x1", "Shredder2x2" })
            {
                Assets.RegisterPrefab(name, () =>
                {
                    var shredder = Plain(name);
                    shredder.AddComponent<Animator>();
                    return shredder;
                });
            }

            foreach (var name in new[] { "PositivePopFace", "NegativePopFace", "NeutralPopFace" })
            {
                Assets.RegisterPrefab(name, () => PopFace(name));
            }

            Assets.RegisterPrefab("MessagePopup", () => Popup<MessagePopup>("MessagePopup"));
            Assets.RegisterPrefab("WarningPopup", () => Popup<MessagePopup>("WarningPopup"));
            Assets.RegisterPrefab("MessagePopupWithButton", () => Popup<MessagePopupWithButton>("MessagePopupWithButton"));
            Assets.RegisterPrefab("StarPopupWithButton", () => Popup<MessagePopupWithButton>("StarPopupWithButton"));
            // The game over panel's unlock rows: one card view of each kind, or an icon.
            Assets.RegisterPrefab("CardUnlockInfo", () =>
            {
                var prefab = Kit.Prefab("CardUnlockInfo");
                var info = prefab.AddComponent<CardUnlockInfo>();
                foreach (var field in new[] { "building", "action", "road", "festival", "upgrade" })
                {
                    var card = Kit.Wire<UICard>(info, field);
                    Fill(card);
                    card.gameObject.SetActive(false);
                }

                Fill(info);
                return prefab;
            });
            Assets.RegisterPrefab("IconUnlockInfo", () =>
            {
                var prefab = Kit.Prefab("IconUnlockInfo");
                Fill(prefab.AddComponent<IconUnlockInfo>());
                return prefab;
            });
            foreach (var name in new[] { "Car", "Bus" })
            {
                Assets.RegisterPrefab(name, () => Walker<Car>(name));
            }

            foreach (var name in new[] { "Human", "RareHuman" })
            {
                Assets.RegisterPrefab(name, () => Walker<Human>(name));
            }
        }

        public static T Get<T>(string name) where T : Component
        {
            return Assets.Prefab(name).GetComponent<T>();
        }

        /// <summary>
        /// Gives every serialized field of an engine type that is still empty a blank of its own,
        /// as a scene's art and UI would: a child object named after the field (GameObject,
        /// Transform, Text, Image, Button …), a placeholder sprite, clip or material, or "" for a
        /// string. Fields of project types, cameras and arrays are left for the caller to set.
        /// </summary>
        public static void Fill(Component owner, Transform parent = null)
        {
            var types = new List<Type>();
            for (var t = owner.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
            {
                types.Insert(0, t);
            }

            foreach (var field in types.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                                     BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
            {
                var current = field.GetValue(owner);
                if (field.IsDefined(typeof(NonSerializedAttribute)) || !(field.IsPublic || field.IsDefined(typeof(SerializeField))) ||
                    (current is Object asset ? asset != null : current != null))
                {
                    continue;
                }

                var value = Blank(field.FieldType, Kit.FieldName(field.Name), parent != null ? parent : owner.transform);
                if (value != null)
                {
                    field.SetValue(owner, value);
                }
            }
        }

        private static object Blank(Type type, string name, Transform parent)
        {
            // Unity never leaves a serialized string null.
            if (type == typeof(string))
            {
                return "";
            }

            if (type == typeof(GameObject))
            {
                return Kit.Obj(name, parent);
            }

            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return Kit.Obj(name, parent).transform;
            }

            if (type == typeof(Sprite))
            {
                return Kit.Sprite(name);
            }

            if (type == typeof(AudioClip))
            {
                return Kit.Clip(name);
            }

            if (type == typeof(Material))
            {
                return new Material { name = name };
            }

            if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Component).Assembly &&
                !type.IsAbstract && type != typeof(Camera))
            {
                return Kit.Obj(name, parent).AddComponent(type);
            }

            return null;
        }

        private static GameObject Plain(string name)
        {
            var prefab = Kit.Prefab(name);
            Kit.New<MeshRenderer>("Mesh", prefab.transform);
            return prefab;
        }

        /// <summary>A card: its texts and art, an Animator for the played and destroyed states.</summary>
        private static void Card<T>(string name) where T : Card
        {
            Assets.RegisterPrefab(name, () =>
            {
                var prefab = Kit.Prefab(name);
                prefab.layer = 6;
                prefab.AddComponent<Animator>();
                var card = prefab.AddComponent<T>();
                Kit.Set(card, "highlight", Kit.New<MeshRenderer>("Highlight", prefab.transform));
                Fill(card);
                return prefab;
            });
        }

        /// <summary>A hand slot: the collider on the "Cards" layer that the pointer finds.</summary>
        private static GameObject CardSlot()
        {
            var prefab = Kit.Prefab("CardSlot");
            prefab.layer = 6;
            prefab.AddComponent<CardSlot>();
            prefab.AddComponent<BoxCollider>().size = new Vector3(1.4f, 2f, 0.1f);
            return prefab;
        }

        private static GameObject Structure(string name)
        {
            var prefab = Kit.Prefab(name);
            var road = name == "Road";
            var structure = road ? prefab.AddComponent<Road>() : prefab.AddComponent<Structure>();
            Kit.New<MeshRenderer>("Mesh", prefab.transform);
            structure.size = name switch
            {
                "TownHall" or "CityHall" or "Capitol" or "Plant" or "Monument" => new Vector2Int(2, 2),
                "Block" => new Vector2Int(1, 2),
                _ => Vector2Int.one
            };
            switch (name)
            {
                case "Road":
                    structure.structureType = StructureType.Road;
                    // A road goes only next to a road, so every road stays joined to the main
                    // building's ring.
                    structure.requiredNeighbors = StructureType.Road;
                    structure.rotatable = false;
                    foreach (var arm in new[] { "down", "left", "right", "up", "middle" })
                    {
                        Kit.WireObj(structure, arm).AddComponent<Animator>();
                    }

                    break;
                case "Tree":
                case "Rock":
                    structure.structureType = StructureType.None;
                    structure.canOverbuild = name == "Tree";
                    break;
                default:
                    structure.structureType = StructureType.Building;
                    // The ghost shown while placing, and the fire that Fire shows on a burning one.
                    // Both stay active: MapManager.Awake finds their mesh and particles with
                    // GetComponentInChildren, which skips inactive objects.
                    var silhouette = Kit.WireObj(structure, "silhouette");
                    silhouette.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
                    silhouette.AddComponent<MeshRenderer>();
                    Kit.New<ParticleSystem>("Particles", Kit.WireObj(structure, "fire").transform);
                    break;
            }

            if (structure.structureType == StructureType.Building && !MainStructures.Contains(name))
            {
                // A part that folds in a moment after the player places the building, with a pitched
                // sound; its fold-in animation shows the dust.
                var part = Kit.Obj("Part", prefab.transform);
                part.AddComponent<Animator>().AddEvent("Folding-In", "ParticlePlay");
                var delay = part.AddComponent<BuildingPartDelay>();
                Kit.Set(delay, "clip", Kit.Clip("FoldIn"));
                delay.AnimationDelay = 0.2f;
                delay.dustparticle = Kit.Obj("Dustparticle", part.transform, false);
                delay.dustparticle.AddComponent<ParticleSystem>();
            }

            if (name == "Plant")
            {
                // Its machinery's loop sound, heard at the effects volume: the loop animation it starts
                // in plays it.
                Kit.Set(prefab.AddComponent<AnimLoopSoundHandler>(), "clip", Kit.Clip("PlantLoop", 5f));
                var machinery = prefab.AddComponent<Animator>();
                machinery.Play("Loop");
                machinery.AddEvent("Loop", "PlayClip");
            }

            if (name == "Tesla")
            {
                // CustomEvents.GetEleForEachTeslaCoil counts the placed buildings with this id.
                structure.customId = "tesla";
            }

            if (name == "Monument")
            {
                // The end-game building: its stages show as the end-game action cards are played.
                var stages = prefab.AddComponent<EndGameStructureHandler>();
                Kit.Set(stages, "level1", new[] { Kit.Obj("Level1", prefab.transform, false) });
                Kit.Set(stages, "level2", new[] { Kit.Obj("Level2", prefab.transform, false) });
                Kit.Set(stages, "animator", prefab.AddComponent<Animator>());
                Kit.Set(stages, "finalAnimationName", "Final");
            }

            return prefab;
        }

        private static GameObject PopFace(string name)
        {
            var prefab = Kit.Prefab(name);
            var face = prefab.AddComponent<PopFace>();
            Kit.Set(face, "minSpeed", 2f);
            Kit.Set(face, "maxSpeed", 4f);
            Kit.Set(face, "lifetime", 1.5f);
            Kit.WireObj(face, "sprite").AddComponent<SpriteRenderer>().sprite = Kit.Sprite(name);
            prefab.AddComponent<LookAtCamera>();
            return prefab;
        }

        /// <summary>A message popup: header and text; the button kind closes through CloseIt.</summary>
        private static GameObject Popup<T>(string name) where T : MonoBehaviour
        {
            var prefab = Kit.Prefab(name);
            var popup = prefab.AddComponent<T>();
            Fill(popup);
            if (popup is MessagePopupWithButton withButton)
            {
                Kit.OnClick(Kit.New<Button>("Close", prefab.transform), withButton, "CloseIt");
            }

            return prefab;
        }

        /// <summary>
        /// A walker or a vehicle: the pivot that turns (and hops) with the point-of-view spot on it,
        /// and its seconds a tile. A vehicle's trigger box and rigidbody let a faster one hop over
        /// a slower one it runs into.
        /// </summary>
        private static GameObject Walker<T>(string name) where T : EnvironmentObject
        {
            var prefab = Kit.Prefab(name);
            var walker = prefab.AddComponent<T>();
            var pivot = Kit.WireObj(walker, "pivot");
            Kit.New<MeshRenderer>("Mesh", pivot.transform);
            walker.camPos = Kit.Obj("CamPos", pivot.transform).transform;
            walker.camPos.localPosition = new Vector3(0f, 1.5f, 0f);
            var (min, max) = name switch { "Car" => (0.5f, 1f), "Bus" => (1f, 1.5f), _ => (2f, 4f) };
            Kit.Set(walker, "minMoveTime", min);
            Kit.Set(walker, "maxMoveTime", max);
            if (walker is Car car)
            {
                var box = prefab.AddComponent<BoxCollider>();
                box.size = name == "Bus" ? new Vector3(2.5f, 3f, 6f) : new Vector3(2f, 1.5f, 3.5f);
                box.isTrigger = true;
                prefab.AddComponent<Rigidbody>();
                car.inCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.8f), new Keyframe(1f, 1f));
                car.outCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.2f), new Keyframe(1f, 1f));
                (car.JumpUpAmount, car.JumpUpTime, car.JumpDownTime) = (3f, 0.3f, 0.3f);
            }

            return prefab;
        }
    }
}
