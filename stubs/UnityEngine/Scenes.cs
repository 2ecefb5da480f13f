// Stands in for Unity's scene and its loading (SceneManager, Application.LoadLevel): scenes are views under assets/Scenes.
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Scenes
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();

        public static string Current { get; private set; } = "";

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static GameObject[] Roots() { return roots.ToArray(); }

        // Every object of the world, depth first.
        internal static IEnumerable<GameObject> AllLive()
        {
            Stack<Transform> todo = new Stack<Transform>();
            for (int i = roots.Count - 1; i >= 0; i--) todo.Push(roots[i].transform);
            while (todo.Count > 0)
            {
                Transform t = todo.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) todo.Push(t.children[i]);
            }
        }

        // Puts a built tree (a scene's or an Instantiate copy) into the world: Awake and OnEnable where active.
        internal static void MakeLive(GameObject go, bool asRoot)
        {
            SetLive(go.transform);
            if (asRoot) AddRoot(go);
            go.Refresh();
        }

        static void SetLive(Transform t)
        {
            t.gameObject.live = true;
            foreach (Transform c in t.children) SetLive(c);
        }

        // Loads a scene now: the objects not kept by DontDestroyOnLoad go, then the view's objects wake.
        public static void Load(string name)
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.keepOnLoad) go.DestroyNow();
            Current = name;
            if (Frames.Trace != null) Frames.Trace("load scene " + name);
            string path = Path.Combine(Application.dataPath, "Scenes", name + ".json");
            if (!File.Exists(path))
            {
                Debug.LogWarning("Scene '" + name + "' has no view (" + path + "): loaded empty");
                return;
            }
            foreach (GameObject go in Views.LoadScene(File.ReadAllText(path), name))
                MakeLive(go, true);
        }

        internal static AsyncOperation LoadAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            op.progressValue = 0.9f;
            pending.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            return op;
        }

        // Loads requested at the start of the next frame, as Unity does.
        internal static void FinishPendingLoads()
        {
            foreach (KeyValuePair<string, AsyncOperation> p in pending.ToArray())
            {
                if (!p.Value.allowSceneActivation) continue;
                pending.Remove(p);
                Load(p.Key);
                p.Value.Finish();
            }
        }

        internal static void Reset()
        {
            roots.Clear();
            pending.Clear();
            Current = "";
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Scenes.LoadAsync(sceneName); }
    }
}
