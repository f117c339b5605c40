// Stand-in for the Unity engine's math and small services (UnityEngine): vectors, rotations,
// random numbers, colours, gizmos, PlayerPrefs, Application, and plain holders for sound, effects,
// sprites and the camera. System.Numerics does the math.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }

        internal N.Vector3 Num => new N.Vector3(x, y, z);

        /// <summary>
        /// Any index other than 0 or 1 gives z, and there is no setter; Unity's indexer also writes
        /// and throws for an index outside 0 to 2.
        /// </summary>
        public float this[int i] => i == 0 ? x : i == 1 ? y : z;

        public static Vector3 zero => default;
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => Num.Length();

        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// Degrees between the two directions.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = from.magnitude * to.magnitude;
            return d < 1e-15f ? 0f : MathF.Acos(Math.Clamp(N.Vector3.Dot(from.Num, to.Num) / d, -1f, 1f)) * Mathf.Rad2Deg;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.Num + b.Num);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.Num - b.Num);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.Num);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.Num * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.Num / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).Num.LengthSquared() < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => Num.GetHashCode();
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        internal Quaternion(N.Quaternion q)
        {
            x = q.X;
            y = q.Y;
            z = q.Z;
            w = q.W;
        }

        N.Quaternion Num => new N.Quaternion(x, y, z, w);

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        /// Degrees; z first, then x, then y, as Unity applies them.
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion LookRotation(Vector3 forward) => forward.magnitude < 1e-6f
            ? identity
            : Euler(MathF.Atan2(-forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z)) * Mathf.Rad2Deg, MathF.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0f);

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.Num, b.Num, Math.Clamp(t, 0f, 1f)));

        public static Quaternion Inverse(Quaternion q) => new Quaternion(N.Quaternion.Inverse(q.Num));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.Num * b.Num);

        public static Vector3 operator *(Quaternion q, Vector3 v) => new Vector3(N.Vector3.Transform(v.Num, q.Num));
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = MathF.PI / 180f;
        public const float Rad2Deg = 180f / MathF.PI;

        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Round(float f) => MathF.Round(f);
        public static int RoundToInt(float f) => (int)MathF.Round(f);
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random();

        public static void InitState(int seed) => s_Random = new System.Random(seed);

        /// Both ends included.
        public static float Range(float min, float max) => min + (max - min) * s_Random.Next(0x1000001) / 0x1000000;

        /// The maximum excluded.
        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color green => new Color(0, 1, 0);
        public static Color red => new Color(1, 0, 0);
    }

    /// No editor draws here: the last wire box is kept for the host to read.
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static (Vector3 center, Vector3 size, Color color) LastWireCube { get; private set; }

        public static void DrawWireCube(Vector3 center, Vector3 size) => LastWireCube = (center, size, color);
    }

    /// Kept as key=value lines in PlayerPrefs.txt in the working folder, as a device keeps them.
    public static class PlayerPrefs
    {
        const string FilePath = "PlayerPrefs.txt";
        static Dictionary<string, int> s_Values;

        static Dictionary<string, int> Values => s_Values ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).ToDictionary(l => l.Substring(0, l.LastIndexOf('=')), l => int.Parse(l.Substring(l.LastIndexOf('=') + 1)))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Settable here with a fixed default; in Unity this property is read-only and comes from
        /// the build's player settings.
        /// </summary>
        public static string identifier { get; set; } = "com.DefaultCompany.Game";

        /// Stands for the device opening the page: the URL is printed.
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class AudioClip : Object { }

    public class Sprite : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Both bodies are empty: no sound plays or stops, where Unity's AudioSource does both.
        /// </summary>
        public void Stop() { }

        public void PlayOneShot(AudioClip clip) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Only a flag is set: nothing is emitted, and unlike Unity isPlaying stays true until
        /// Stop, even where a real system would finish.
        /// </summary>
        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;
    }
}
