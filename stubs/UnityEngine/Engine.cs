// Engine stand-in (Unity is not rebuilt): the frame loop, time, input, quitting, logging, saved
// preferences, resources and scene loading. Engine.Step and the public static fields of Input,
// Application and SceneManager are the hooks that the host program drives it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine.SceneManagement;

namespace UnityEngine {

public static class Engine {
    internal class Routine {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal double wake;

        // Runs on to the next yield; false once the coroutine has ended.
        internal bool Resume() {
            if (!body.MoveNext())
                return false;
            wake = Time.now + ((body.Current as WaitForSeconds)?.seconds ?? 0f) - 1e-6;
            return true;
        }
    }

    internal static readonly List<Routine> routines = new List<Routine>();
    internal static readonly List<GameObject> doomed = new List<GameObject>();

    // One frame: Awake, then Start, of the behaviours new on active objects; physics; Update;
    // coroutines; LateUpdate; then destroyed objects go and a pending scene loads. True when one did.
    public static bool Step() {
        Time.now += Time.deltaTime;
        Input.NextFrame();
        Wake();
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started)) {
            b.started = true;
            b.Send("Start", null);
        }
        Physics.Step();
        Live().ForEach(b => b.Send("Update", null));
        foreach (Routine r in routines.ToList())
            if (!r.owner.gameObject.activeInHierarchy || r.owner.gameObject.destroyed || Time.now >= r.wake && !r.Resume())
                routines.Remove(r);
        Live().ForEach(b => b.Send("LateUpdate", null));
        doomed.ForEach(Remove);
        doomed.Clear();
        return SceneManager.LoadPending();
    }

    // A scene's behaviours wake as it loads, others in the frame after they are made or activated.
    internal static void Wake() {
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.awake)) {
            b.awake = true;
            b.Send("Awake", null);
        }
    }

    static List<MonoBehaviour> Live() {
        return Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started).ToList();
    }

    internal static void Remove(GameObject g) {
        g.destroyed = true;
        GameObject.scene.Remove(g);
        foreach (Transform child in g.transform)
            Remove(child.gameObject);
        g.transform.SetParent(null, false);
    }
}

public static class Time {
    internal static double now;
    public static float deltaTime { get { return 0.02f; } }
}

public enum KeyCode { Escape }

public static class Input {
    // Hooks: the host sets whether the screen is touched (mouse button 0) and the back key is down.
    public static bool touch, back;
    static bool wasTouched, released;

    internal static void NextFrame() {
        released = wasTouched && !touch;
        wasTouched = touch;
    }

    public static bool GetMouseButton(int button) { return button == 0 && touch; }
    public static bool GetMouseButtonUp(int button) { return button == 0 && released; }
    public static bool GetKey(KeyCode key) { return back; }
}

public static class Application {
    // Hook: set once the game asks to quit; the host then ends.
    public static bool quitRequested;
    public static void Quit() { quitRequested = true; }
}

public static class Debug {
    public static void Log(object message) { Console.WriteLine(message); }
    public static void LogError(object message) { Console.WriteLine("Error: " + message); }
}

// Kept in PlayerPrefs.txt in the working folder, a key=value line each, so that they last to the
// next start. A missing key reads 0 or "".
public static class PlayerPrefs {
    const string file = "PlayerPrefs.txt";
    static Dictionary<string, string> prefs;

    static string Get(string key) {
        prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        return prefs.TryGetValue(key, out string value) ? value : "";
    }

    static void Set(string key, string value) {
        Get(key);
        prefs[key] = value;
        File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
    }

    public static int GetInt(string key) {
        int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value);
        return value;
    }

    public static float GetFloat(string key) {
        float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float value);
        return value;
    }

    public static string GetString(string key) { return Get(key); }
    public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
    public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
    public static void SetString(string key, string value) { Set(key, value); }
}

// Reads the JSON files under the Resources folder beside the program, each named after its file.
// A file with a "type" is a ScriptableObject of that type with its public fields set (a GameObject
// field names another resource, an enum its value); one without is a prefab. Assets are not in the
// scene.
public static class Resources {
    static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
    static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

    public static Object Load(string path) {
        string file = Path.Combine(root, path + ".json");
        if (!loaded.ContainsKey(path) && File.Exists(file)) {
            JsonElement json = JsonSerializer.Deserialize<JsonElement>(File.ReadAllText(file));
            string name = Path.GetFileName(path);
            loaded[path] = json.TryGetProperty("type", out JsonElement type) ? Asset(TypeOf(type.GetString()), json, name) : Prefab(json, name, null);
        }
        return loaded.GetValueOrDefault(path);
    }

    public static Object Load(string path, Type systemTypeInstance) {
        Object asset = Load(path);
        return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
    }

    // In name order.
    public static Object[] LoadAll(string path, Type systemTypeInstance) {
        return Directory.GetFiles(Path.Combine(root, path), "*.json", SearchOption.AllDirectories)
            .Select(f => Path.GetRelativePath(root, f)[..^5]).OrderBy(Path.GetFileName, StringComparer.Ordinal)
            .Select(p => Load(p, systemTypeInstance)).Where(a => a != null).ToArray();
    }

    static Object Asset(Type type, JsonElement json, string name) {
        Object asset = (Object)Activator.CreateInstance(type);
        asset.name = name;
        foreach (JsonProperty p in json.EnumerateObject()) {
            FieldInfo f = type.GetField(p.Name);
            if (f != null)
                f.SetValue(asset, f.FieldType == typeof(GameObject) ? Load(p.Value.GetString()) : p.Value.Deserialize(f.FieldType, options));
        }
        return asset;
    }

    static GameObject Prefab(JsonElement json, string name, Transform parent) {
        GameObject go = new GameObject(json.TryGetProperty("name", out JsonElement n) ? n.GetString() : name, true);
        go.transform.SetParent(parent, false);
        if (json.TryGetProperty("position", out JsonElement p))
            go.transform.localPosition = new Vector3(p[0].GetSingle(), p[1].GetSingle(), p[2].GetSingle());
        foreach (JsonElement c in Items(json, "components"))
            go.AddComponent(TypeOf(c.GetString()));
        foreach (JsonElement c in Items(json, "children"))
            Prefab(c, null, go.transform);
        return go;
    }

    static IEnumerable<JsonElement> Items(JsonElement json, string key) {
        return json.TryGetProperty(key, out JsonElement a) ? a.EnumerateArray() : Enumerable.Empty<JsonElement>();
    }

    static Type TypeOf(string name) {
        return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).First(t => t != null);
    }
}

}

namespace UnityEngine.SceneManagement {

public struct Scene {
    public string name;
}

public static class SceneManager {
    // Hook: the build list, each scene's name with the code that builds its objects.
    public static (string name, Action build)[] scenes = new (string, Action)[0];
    static Scene active;
    static int? pending;

    public static Scene GetActiveScene() { return active; }

    public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }

    public static void LoadScene(string sceneName) {
        int i = Array.FindIndex(scenes, s => s.name == sceneName);
        if (i < 0)
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
        else
            pending = i;
    }

    public static void LoadSceneAsync(string sceneName) { LoadScene(sceneName); }

    // At the end of a frame the scene's objects go, but for those kept, and the new scene is built.
    internal static bool LoadPending() {
        if (pending == null)
            return false;
        active.name = scenes[pending.Value].name;
        Action build = scenes[pending.Value].build;
        pending = null;
        GameObject.scene.Where(g => g.transform.parent == null && !g.kept).ToList().ForEach(Engine.Remove);
        build();
        Engine.Wake();
        return true;
    }
}

}
