// Engine stand-in (Unity is not rebuilt): objects, components, behaviours and the transform
// hierarchy, with only the members that the game and the example call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public class Object {
    public string name;

    public static T Instantiate<T>(T original) where T : Object {
        // Only GameObjects can be copied in this stub; passing a component makes the cast give
        // null and the call throws, whereas Unity also copies components and returns the copy's
        // matching component.
        return (original as GameObject).Clone(null) as T;
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
        T copy = Instantiate(original);
        (copy as GameObject).transform.position = position;
        (copy as GameObject).transform.rotation = rotation;
        return copy;
    }

    // The object goes at the end of the frame.
    public static void Destroy(Object obj) {
        // Destroying a component here schedules its whole GameObject for removal, unlike Unity,
        // which removes only that component.
        Engine.doomed.Add(obj as GameObject ?? (obj as Component).gameObject);
    }

    public static void DontDestroyOnLoad(Object target) {
        (target as GameObject ?? (target as Component).gameObject).kept = true;
    }

    public static T[] FindObjectsOfType<T>() {
        return GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
    }
}

public class GameObject : Object {
    // The objects of the loaded scene, in the order they were made; assets are not among them.
    internal static readonly List<GameObject> scene = new List<GameObject>();
    internal readonly List<Component> components = new List<Component>();
    internal bool kept, destroyed;

    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name) : this(name, false) { }

    internal GameObject(string name, bool asset) {
        this.name = name;
        transform = AddComponent<Transform>();
        if (!asset)
            scene.Add(this);
    }

    public bool activeInHierarchy {
        get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    /// <summary>
    /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the behaviours, which
    /// this stub never does.
    /// </summary>
    public void SetActive(bool value) { activeSelf = value; }

    public bool CompareTag(string tag) { return this.tag == tag; }

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type type) {
        Component c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        return c;
    }

    public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

    public static GameObject Find(string name) {
        // The name is matched whole, so a slash path finds nothing here, whereas Unity's Find
        // walks a path such as "a/b" down the hierarchy.
        return scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
    }

    // A fresh copy of this hierarchy in the scene; its components get this one's public fields.
    internal GameObject Clone(Transform parent) {
        GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
        copy.tag = tag;
        copy.activeSelf = activeSelf;
        copy.transform.localPosition = transform.localPosition;
        copy.transform.localRotation = transform.localRotation;
        copy.transform.SetParent(parent, false);
        foreach (Component c in components.Skip(1)) {
            Component n = copy.AddComponent(c.GetType());
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                f.SetValue(n, f.GetValue(c));
        }
        foreach (Transform child in transform)
            child.gameObject.Clone(copy.transform);
        return copy;
    }

    // Sends a message to every behaviour of this object, as the engine does for physics events.
    internal void Send(string message, object arg) {
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            b.Send(message, arg);
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }

    public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

    public T[] GetComponentsInChildren<T>() {
        // Inactive children are searched too, unlike Unity's parameterless overload, which leaves
        // out components under inactive objects.
        return gameObject.components.OfType<T>()
            .Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
}

public class ScriptableObject : Object { }

public class MonoBehaviour : Component {
    internal bool awake, started;

    // The coroutine runs to its first yield at once, then on from frame to frame.
    public void StartCoroutine(IEnumerator routine) {
        Engine.Routine r = new Engine.Routine { owner = this, body = routine };
        if (r.Resume())
            Engine.routines.Add(r);
    }

    public void StartCoroutine(string methodName) {
        StartCoroutine((IEnumerator)Send(methodName, null));
    }

    internal object Send(string message, object arg) {
        MethodInfo m = GetType().GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
        if (m == null)
            return null;
        object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
        return m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

public class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public class HeaderAttribute : Attribute {
    public HeaderAttribute(string header) { }
}

public enum Space { World, Self }

public class Transform : Component, IEnumerable {
    internal readonly List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    public Vector3 position {
        get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
        set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
    }

    public Quaternion rotation {
        get { return parent == null ? localRotation : parent.rotation * localRotation; }
        set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
    }

    public Vector3 up { get { return rotation * Vector3.up; } }

    public void SetParent(Transform parent, bool worldPositionStays = true) {
        Vector3 pos = position;
        Quaternion rot = rotation;
        this.parent?.children.Remove(this);
        this.parent = parent;
        parent?.children.Add(this);
        if (worldPositionStays) {
            position = pos;
            rotation = rot;
        }
    }

    public Transform FindChild(string name) {
        return children.FirstOrDefault(c => c.gameObject.name == name);
    }

    public void Translate(Vector3 translation, Space relativeTo) {
        position += relativeTo == Space.World ? translation : rotation * translation;
    }

    public void Rotate(Vector3 eulers, Space relativeTo) {
        if (relativeTo == Space.Self)
            localRotation = localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        else
            rotation = Quaternion.Euler(eulers.x, eulers.y, eulers.z) * rotation;
    }

    public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
}

}
