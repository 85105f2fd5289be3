// Engine stand-in (Unity is not rebuilt): vectors, rotations, colours and random numbers, with only
// the members that the game and the example call.
using System;
using System.Globalization;

namespace UnityEngine {

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

    public float magnitude { get { return MathF.Sqrt(x * x + y * y + z * z); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return a * d; }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

    public static Vector3 Cross(Vector3 a, Vector3 b) {
        return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
        Vector3 d = target - current;
        float m = d.magnitude;
        return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
    }

    public override string ToString() {
        return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
    }
}

public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
        return new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        Vector3 u = new Vector3(q.x, q.y, q.z);
        Vector3 t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    static Quaternion AngleAxis(float degrees, float x, float y, float z) {
        float s = MathF.Sin(degrees * MathF.PI / 360f);
        return new Quaternion(x * s, y * s, z * s, MathF.Cos(degrees * MathF.PI / 360f));
    }

    // Turns about z, then x, then y, as the engine does.
    public static Quaternion Euler(float x, float y, float z) {
        return AngleAxis(y, 0, 1, 0) * AngleAxis(x, 1, 0, 0) * AngleAxis(z, 0, 0, 1);
    }

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
        if (forward.magnitude == 0)
            return identity;
        Vector3 f = forward / forward.magnitude;
        Vector3 r = Vector3.Cross(upwards, f);
        r = r / r.magnitude;
        Vector3 u = Vector3.Cross(f, r);
        // The rotation whose matrix has the columns r, u and f.
        float s;
        if (r.x + u.y + f.z > 0) {
            s = MathF.Sqrt(1f + r.x + u.y + f.z) * 2f;
            return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4f);
        }
        if (r.x > u.y && r.x > f.z) {
            s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f;
            return new Quaternion(s / 4f, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
        }
        if (u.y > f.z) {
            s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f;
            return new Quaternion((u.x + r.y) / s, s / 4f, (f.y + u.z) / s, (f.x - r.z) / s);
        }
        s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
        return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, s / 4f, (r.y - u.x) / s);
    }

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
        float dot = from.x * to.x + from.y * to.y + from.z * to.z + from.w * to.w;
        float half = MathF.Acos(MathF.Min(MathF.Abs(dot), 1f));
        float degrees = half * 360f / MathF.PI;
        if (degrees <= maxDegreesDelta)
            return to;
        float t = maxDegreesDelta / degrees;
        float a = MathF.Sin((1f - t) * half) / MathF.Sin(half);
        float b = (dot < 0 ? -1f : 1f) * MathF.Sin(t * half) / MathF.Sin(half);
        return new Quaternion(from.x * a + to.x * b, from.y * a + to.y * b, from.z * a + to.z * b, from.w * a + to.w * b);
    }
}

public static class Mathf {
    public static float Abs(float f) { return Math.Abs(f); }
}

public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public static class Random {
    static readonly System.Random random = new System.Random();

    /// <summary>
    /// This stub never returns max, because NextDouble stays below 1, whereas Unity's float Range
    /// can return max.
    /// </summary>
    public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }

    // The int form never returns max.
    public static int Range(int min, int max) { return random.Next(min, max); }
}

}
