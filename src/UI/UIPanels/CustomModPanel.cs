using ModeSystem;
using UnityEngine;

namespace UI.Panels
{
    /// <summary>
    /// The editor of the custom game mode, shown by StartGamePanel. Declared with the members its
    /// users call; the editing itself is not written yet.
    /// </summary>
    public class CustomModPanel : MonoBehaviour
    {
        public GameMode Mode { get; set; }
    }
}
