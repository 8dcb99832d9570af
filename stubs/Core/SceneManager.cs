// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes are build actions registered by the host, loaded at the end of a frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int m_Index;
        public string name => SceneManager.NameOf(m_Index);
        public int buildIndex => m_Index;
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> s_Scenes = new List<(string, Action)>();
        static int s_Active = -1, s_Pending = -1;

        // Host side: the order of registration is the build order (buildIndex).
        public static void AddScene(string name, Action build) => s_Scenes.Add((name, build));

        internal static string NameOf(int index) => index >= 0 && index < s_Scenes.Count ? s_Scenes[index].name : "";

        // Before any load the first registered scene counts as active, as the player starts with scene 0.
        public static Scene GetActiveScene() => new Scene { m_Index = s_Active >= 0 ? s_Active : s_Scenes.Count > 0 ? 0 : -1 };

        public static void LoadScene(string sceneName) => LoadScene(s_Scenes.FindIndex(s => s.name == sceneName), sceneName);

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, "#" + sceneBuildIndex);

        static void LoadScene(int index, string label)
        {
            if (index < 0 || index >= s_Scenes.Count)
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings");
            else
                s_Pending = index;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            LoadScene(sceneName);
            return new AsyncOperation();
        }

        // End of frame: every scene object goes (not prefabs, not DontDestroyOnLoad ones), then the new scene is built.
        internal static void LoadPending()
        {
            if (s_Pending < 0) return;
            int index = s_Pending;
            s_Pending = -1;
            foreach (GameObject go in PlayerLoop.s_Objects.ToArray())
                if (go && go.transform.parent == null && !go.m_Asset && !go.m_KeepOnLoad) PlayerLoop.DestroyNow(go);
            s_Active = index;
            PlayerLoop.Build(s_Scenes[index].build);
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_Active = s_Pending = -1;
        }
    }
}
