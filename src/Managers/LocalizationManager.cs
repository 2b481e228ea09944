/*
 * Keeps one persistent instance that looks up texts by id in a TextTable. On each active-scene
 * change it asks every LocalizeUI and ILocalize behaviour to refresh itself.
 */
using System.Linq;
using Interfaces;
using ScriptableObjects;
using UI;
using UnityEngine;

namespace Managers
{
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager Instance { get; private set; }

        [SerializeField]
        private TextTable table;
        
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                UnityEngine.SceneManagement.SceneManager.activeSceneChanged += (_, _) => LocalizeObjects();
            }
            else
            {
                Destroy(gameObject);
            }
        }
        
        public string GetFromTable(string id)
        {
            // Returns an empty string when no entry has the id; with duplicate ids the first entry
            // wins.
            return table.texts.All(t => t.id != id) ? "" : table.texts.First(t => t.id == id).text.ToString();
        }

        public static void LocalizeObjects()
        {
            // FindObjectsOfTypeAll also finds inactive LocalizeUI objects, while FindObjectsOfType
            // returns only active behaviours, so inactive ILocalize components are not refreshed.
            foreach (var localizable in Resources.FindObjectsOfTypeAll<LocalizeUI>().Concat(FindObjectsOfType<MonoBehaviour>().OfType<ILocalize>()).ToList())
            {
                localizable.Localize();
            }
        }
    }
}
