// Stand-in for UnityEngine.SceneManagement and AsyncOperation: scenes are built by StandIn.Engine.SceneBuilder.
using System;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal float _progress;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : _progress;
        internal void Finish() => isDone = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, Scene> activeSceneChanged;
        /// <summary>
        /// The scene name is built from the build index here, unlike Unity, which gives the name of
        /// the scene asset.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.ActiveSceneIndex, name = "Scene" + Engine.ActiveSceneIndex };

        // The load happens at the end of the current frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.LoadSceneAsync(sceneBuildIndex);

        internal static void RaiseLoaded(Scene old, Scene current)
        {
            try
            {
                activeSceneChanged?.Invoke(old, current);
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
            }
        }

        internal static void ClearListeners()
        {
            activeSceneChanged = null;
        }
    }
}
