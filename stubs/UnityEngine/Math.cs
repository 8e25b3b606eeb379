// Stand-in for Unity's math types (UnityEngine): Vector3, Quaternion, Matrix4x4, Mathf, Color, Ray,
// RaycastHit. Only the members that the game calls; the quaternion and matrix math is handed on to
// System.Numerics, whose rotation formulas are the same as Unity's (Euler order Z, X, Y).
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public void Set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp(t, 0, 1); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        // as Unity: equal when closer than 1e-5
        public static bool operator ==(Vector3 a, Vector3 b) { Vector3 d = a - b; return Dot(d, d) < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 && this == (Vector3)o; }
        public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
        public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }

        public static implicit operator N.Vector3(Vector3 v) { return new N.Vector3(v.x, v.y, v.z); }
        public static implicit operator Vector3(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Unlike Unity's Quaternion, this one has no public x, y, z, w fields; its components live
        /// in a System.Numerics quaternion.
        /// </summary>
        internal N.Quaternion value;

        internal Quaternion(N.Quaternion value) { this.value = value; }

        public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

        public static Quaternion Euler(Vector3 e)
        {
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(e.y * Mathf.Deg2Rad, e.x * Mathf.Deg2Rad, e.z * Mathf.Deg2Rad));
        }

        /// <summary>The rotation whose forward is <paramref name="forward"/>, with no roll.</summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            // A zero direction gives identity silently here; Unity also returns identity but logs
            // that the viewing vector is zero.
            if (f == Vector3.zero) return identity;
            return Euler(new Vector3(-Mathf.Asin(f.y) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0));
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(N.Quaternion.Inverse(q.value)); }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
                Vector3 e = new Vector3(Mathf.Asin(Mathf.Clamp(-f.y, -1, 1)), Mathf.Atan2(f.x, f.z), Mathf.Atan2(r.y, u.y)) * Mathf.Rad2Deg;
                return new Vector3((e.x + 360) % 360, (e.y + 360) % 360, (e.z + 360) % 360);
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.value * b.value); }
        public static Vector3 operator *(Quaternion q, Vector3 v) { return N.Vector3.Transform(v, q.value); }
    }

    public struct Matrix4x4
    {
        /// <summary>
        /// Unlike Unity's Matrix4x4, there are no m00 to m33 fields and no indexer: there is only
        /// MultiplyPoint3x4 on a wrapped System.Numerics matrix.
        /// </summary>
        internal N.Matrix4x4 value;

        internal Matrix4x4(N.Matrix4x4 value) { this.value = value; }

        public Vector3 MultiplyPoint3x4(Vector3 p) { return N.Vector3.Transform(p, value); }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static float Abs(float v) { return Math.Abs(v); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Sin(float a) { return (float)Math.Sin(a); }
        public static float Tan(float a) { return (float)Math.Tan(a); }
        public static float Asin(float a) { return (float)Math.Asin(a); }
        public static float Acos(float a) { return (float)Math.Acos(a); }
        public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color red { get { return new Color(1, 0, 0, 1); } }
        public static Color green { get { return new Color(0, 1, 0, 1); } }

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Transform transform;
    }
}
