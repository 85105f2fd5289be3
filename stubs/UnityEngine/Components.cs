// Engine stand-in (Unity is not rebuilt): sound, particles, UI and the physics that the game uses,
// with only the members that the game and the example call. Nothing is heard or drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class AudioClip : Object {
    public float length;
}

public class AudioSource : Component {
    public AudioClip clip;
    public bool loop;
    public bool playOnAwake;
    public float volume = 1f;
    bool playing;
    double end;

    // A clip that does not loop stops by itself once it has played its length.
    public bool isPlaying { get { return playing && (loop || Time.now < end); } }

    public void Play() {
        playing = true;
        end = Time.now + (clip == null ? 0f : clip.length);
    }

    public void Stop() { playing = false; }
}

public class ParticleSystem : Component {
    public Color startColor = new Color(1, 1, 1, 1);
    bool emitting = true;

    public EmissionModule emission { get { return new EmissionModule { system = this }; } }

    public struct EmissionModule {
        internal ParticleSystem system;
        public bool enabled {
            get { return system.emitting; }
            set { system.emitting = value; }
        }
    }
}

public class Collider : Component {
    public bool isTrigger;
}

public class BoxCollider : Collider {
    public Vector3 center;
    public Vector3 size = new Vector3(1, 1, 1);

    // The world box that holds this box as the transform turns it.
    internal (Vector3 min, Vector3 max) Bounds() {
        Quaternion r = transform.rotation;
        Vector3 c = transform.position + r * center;
        Vector3 e = Abs(r * new Vector3(size.x / 2f, 0, 0)) + Abs(r * new Vector3(0, size.y / 2f, 0)) + Abs(r * new Vector3(0, 0, size.z / 2f));
        return (c - e, c + e);
    }

    static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
}

public class Rigidbody : Component { }

public struct ContactPoint {
    public Vector3 point;
}

public class Collision {
    public GameObject gameObject;
    public ContactPoint[] contacts;
}

static class Physics {
    static readonly HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

    // The collider of each object with a Rigidbody is tested, axis-aligned, against the others:
    // OnTriggerEnter and OnTriggerExit with a trigger, OnCollisionEnter with a solid one, sent to
    // both objects.
    internal static void Step() {
        touching.RemoveWhere(p => p.Item1.gameObject.destroyed || p.Item2.gameObject.destroyed);
        BoxCollider[] all = Object.FindObjectsOfType<BoxCollider>();
        foreach (BoxCollider a in Object.FindObjectsOfType<Rigidbody>().Select(r => r.GetComponent<BoxCollider>()).Where(c => c != null)) {
            var (amin, amax) = a.Bounds();
            foreach (BoxCollider b in all.Where(c => c.gameObject != a.gameObject)) {
                // An object on its way out gets no more messages.
                if (Engine.doomed.Contains(a.gameObject))
                    break;
                var (bmin, bmax) = b.Bounds();
                bool overlap = amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
                bool trigger = a.isTrigger || b.isTrigger;
                if (overlap && touching.Add((a, b))) {
                    if (trigger) {
                        a.gameObject.Send("OnTriggerEnter", b);
                        b.gameObject.Send("OnTriggerEnter", a);
                    } else {
                        // The contact is the middle of the overlap.
                        Vector3 point = new Vector3(Math.Max(amin.x, bmin.x) + Math.Min(amax.x, bmax.x), Math.Max(amin.y, bmin.y) + Math.Min(amax.y, bmax.y), Math.Max(amin.z, bmin.z) + Math.Min(amax.z, bmax.z)) / 2f;
                        a.gameObject.Send("OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = new[] { new ContactPoint { point = point } } });
                        b.gameObject.Send("OnCollisionEnter", new Collision { gameObject = a.gameObject, contacts = new[] { new ContactPoint { point = point } } });
                    }
                } else if (!overlap && touching.Remove((a, b)) && trigger) {
                    a.gameObject.Send("OnTriggerExit", b);
                    b.gameObject.Send("OnTriggerExit", a);
                }
            }
        }
    }
}

}

namespace UnityEngine.UI {

public class Text : Component {
    public string text = "";
}

public class Slider : Component {
    public float minValue;
    public float maxValue = 1f;
    float current;

    public float value {
        get { return current; }
        set { current = Math.Clamp(value, minValue, maxValue); }
    }
}

}
