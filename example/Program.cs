// The host's part, done here in place of the Unity editor and player: builds the game's scenes in
// code, runs the frames at 50 a second, takes typed commands and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {

    // The build list, in build order.
    public static readonly (string, Action)[] Scenes = {
        ("Main", MainScene), ("MainMenuTD", MainMenuTD), ("DriftStage", DriftStage)
    };

    /// <summary>
    /// Wire makes a canvas child for each empty public field of MainManager, so aboutUsPanel exists
    /// only after the Wire call and is hidden afterwards to start closed. If Main loads again, the
    /// second AdsManager destroys itself in Awake, and the first one is kept.
    /// </summary>
    static void MainScene() {
        MainManager manager = new GameObject("MainManager").AddComponent<MainManager>();
        Wire(manager, new GameObject("Canvas").transform);
        manager.aboutUsPanel.SetActive(false);
        new GameObject("AdsManager").AddComponent<AdsManager>();
    }

    static void MainMenuTD() {
        // With no canvas, objects made for fields other than clips get no parent, so Print, which
        // walks only the Canvas, never lists them.
        Wire(new GameObject("HUDcamera").AddComponent<AudioScript>(), null);
        Wire(new GameObject("MainMenu").AddComponent<MainMenu>(), new GameObject("Canvas").transform);
    }

    static void DriftStage() {
        Wire(new GameObject("HUDcamera").AddComponent<AudioScript>(), null);
        TrackGenerator track = new GameObject("Track").AddComponent<TrackGenerator>();
        GameObject player = new GameObject("Player");
        // The build runs before the load calls Engine.Wake, so this field and those set below are
        // in place when Awake runs.
        player.AddComponent<CarController>().track = track;
        // A 1 by 1 by 2 box lifted by half its height sits on the ground. The Rigidbody makes the
        // stub physics test this box against the walls and corner triggers, because it tests only
        // bodies that have one.
        BoxCollider box = player.AddComponent<BoxCollider>();
        box.center = new Vector3(0, 0.5f, 0);
        box.size = new Vector3(1, 1, 2);
        player.AddComponent<Rigidbody>();
        ChaseCamera cam = new GameObject("Main Camera").AddComponent<ChaseCamera>();
        cam.target = player.transform;
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.cam = cam;
        // If there is no CrashEffect resource, the field stays null, and Wire then makes a canvas
        // object named crashEffect in its place.
        gm.crashEffect = Resources.Load("CrashEffect") as GameObject;
        Wire(gm, new GameObject("Canvas").transform);
        // Wire put these texts straight under the canvas. Moving them under their windows means
        // that hiding a window also hides them in Print.
        gm.driftScoreText.transform.SetParent(gm.gameWindow.transform);
        gm.cornersPassedText.transform.SetParent(gm.gameWindow.transform);
        gm.highscoreText.transform.SetParent(gm.gameOverWindow.transform);
        gm.newBestText.transform.SetParent(gm.gameOverWindow.transform);
        gm.gameOverWindow.SetActive(false);
        gm.newBestText.SetActive(false);
        // Wire left this text empty, so the counter would print blank until the first corner.
        gm.cornersPassedText.text = "0";
    }

    // Fills each public field left empty, as the editor's scene would: a blank one-second clip, or
    // an object under the canvas named after the field, with the UI component the field asks for.
    static void Wire(MonoBehaviour behaviour, Transform canvas) {
        // DeclaredOnly leaves out inherited fields. A field set before Wire runs, like gm.cam,
        // keeps its value.
        foreach (FieldInfo f in behaviour.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
            // A value-type field boxes to a non-null value, so only reference fields are filled.
            if (f.GetValue(behaviour) != null)
                continue;
            if (f.FieldType == typeof(AudioClip)) {
                f.SetValue(behaviour, new AudioClip { name = f.Name, length = 1f });
                continue;
            }
            GameObject go = new GameObject(f.Name);
            go.transform.SetParent(canvas);
            f.SetValue(behaviour, f.FieldType == typeof(GameObject) ? go : go.AddComponent(f.FieldType));
        }
    }

    public static void Main(string[] args) {
        // Numbers typed in commands and numbers printed both use a dot, whatever the machine's
        // culture is.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.scenes = Scenes;
        // This only marks the scene as pending, and the frame below loads it.
        SceneManager.LoadScene(0);
        Frame();
        Print();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], out float seconds)) {
                // Each step is 0.02 s, so "wait 1" runs 50 frames. These are bare steps, so a
                // scene that loads during the wait gets no extra frame here.
                for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0 && !Application.quitRequested; i--)
                    Engine.Step();
            } else if (words[0] == "hold" || words[0] == "release") {
                // The touch stays set across frames until the next command. After "release",
                // GetMouseButtonUp is true for one frame only.
                Input.touch = words[0] == "hold";
                Frame();
            } else if (words[0] == "back") {
                // The back key is down for exactly one frame.
                Input.back = true;
                Frame();
                Input.back = false;
            } else if (!Click(words)) {
                Console.WriteLine("no button calls " + line.Trim());
                continue;
            }
            Print();
        }
    }

    // One frame; one that loads a scene is followed by the new scene's first, as the screen shows it.
    static void Frame() {
        if (Engine.Step())
            Engine.Step();
    }

    // A button calls a public method of a behaviour in the scene; the frame it is clicked in runs.
    static bool Click(string[] words) {
        // With several matches, the first in FindObjectsOfType order is called. Method names are
        // matched by case.
        foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour>()) {
            MethodInfo m = b.GetType().GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (m != null && m.GetParameters().Length == words.Length - 1) {
                // Each typed word is converted to its parameter's type, so "1.5" reaches a float
                // parameter as 1.5.
                m.Invoke(b, m.GetParameters().Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType)).ToArray());
                Frame();
                return true;
            }
        }
        return false;
    }

    static void Print() {
        Console.WriteLine("[" + SceneManager.GetActiveScene().name + "]");
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null)
            PrintUnder(canvas.transform, "  ");
        Console.WriteLine("  playing:" + string.Concat(Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => " " + s.clip.name)));
        if (SceneManager.GetActiveScene().name != "DriftStage")
            return;
        GameObject car = GameObject.Find("Player");
        if (car != null)
            Console.WriteLine("  car " + car.transform.position);
        BoxCollider corner = Object.FindObjectsOfType<BoxCollider>().FirstOrDefault(c => c.CompareTag("Corner"));
        if (corner != null)
            Console.WriteLine("  next corner " + corner.transform.position);
        Console.WriteLine("  camera " + GameObject.Find("Main Camera").transform.position);
    }

    static void PrintUnder(Transform parent, string indent) {
        foreach (Transform t in parent) {
            // A hidden object is skipped together with everything under it.
            if (!t.gameObject.activeSelf)
                continue;
            Text text = t.GetComponent<Text>();
            Slider slider = t.GetComponent<Slider>();
            // A slider at 0.5 in 0..1 prints as "name = 0.5 (0..1)", and a text prints as "name:
            // its text".
            Console.WriteLine(indent + t.gameObject.name
                + (text != null ? ": " + text.text : "")
                + (slider != null ? $" = {slider.value:0.#} ({slider.minValue:0.#}..{slider.maxValue:0.#})" : ""));
            PrintUnder(t, indent + "  ");
        }
    }
}
