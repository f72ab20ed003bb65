// Stand-in for the Unity engine (its 4.x API): vectors, rotations, random numbers, time and the
// console, with System.Numerics doing the maths.
using System;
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

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z)
        {
        }

        internal N.Vector3 num { get { return new N.Vector3(x, y, z); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.num + b.num); }

        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.num - b.num); }

        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.num * d); }

        public float magnitude { get { return num.Length(); } }

        public float sqrMagnitude { get { return num.LengthSquared(); } }

        /// <summary>
        /// Zero for a vector too short to have a direction.
        /// </summary>
        public Vector3 normalized { get { return magnitude > 1e-5f ? new Vector3(N.Vector3.Normalize(num)) : new Vector3(); } }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return N.Vector3.Distance(a.num, b.num);
        }

        /// <summary>
        /// In degrees; 0 where either vector is zero.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            double lengths = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
            if (lengths < 1e-15)
                return 0;
            return (float)(Math.Acos(Math.Clamp(N.Vector3.Dot(from.num, to.num) / lengths, -1, 1)) * 180 / Math.PI);
        }

        /// <summary>
        /// Turns a toward b through t of the angle between them; the length goes linearly.
        /// </summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            N.Vector3 axis = N.Vector3.Cross(a.num, b.num);
            if (axis.LengthSquared() < 1e-12f)
                return new Vector3(N.Vector3.Lerp(a.num, b.num, t));
            N.Quaternion turn = N.Quaternion.CreateFromAxisAngle(N.Vector3.Normalize(axis), Angle(a, b) * t * (float)Math.PI / 180);
            return new Vector3(N.Vector3.Transform(a.normalized.num, turn) * (a.magnitude + (b.magnitude - a.magnitude) * t));
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        internal static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        internal Quaternion(N.Quaternion q) : this(q.X, q.Y, q.Z, q.W)
        {
        }

        internal N.Quaternion num { get { return new N.Quaternion(x, y, z, w); } }

        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.num * b.num); }

        public static Vector3 operator *(Quaternion q, Vector3 v) { return new Vector3(N.Vector3.Transform(v.num, q.num)); }

        internal static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(N.Quaternion.Inverse(q.num));
        }

        /// <summary>
        /// Faces forward with the world's up kept up: a turn about y, then a tilt about x.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            double flat = Math.Sqrt(forward.x * forward.x + forward.z * forward.z);
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(
                (float)Math.Atan2(forward.x, forward.z), (float)Math.Atan2(-forward.y, flat), 0));
        }

        /// <summary>
        /// Both ends and the result are normalised.
        /// </summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(N.Quaternion.Normalize(N.Quaternion.Slerp(
                N.Quaternion.Normalize(a.num), N.Quaternion.Normalize(b.num), Math.Clamp(t, 0, 1))));
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static int seed { set { generator = new System.Random(value); } }

        /// <summary>
        /// max is excluded.
        /// </summary>
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        /// <summary>
        /// Both ends are included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * generator.Next((1 << 24) + 1) / (1 << 24);
        }
    }

    public static class Time
    {
        /// <summary>
        /// The simulated time of the frame.
        /// </summary>
        public static float time { get { return (float)Scene.now; } }

        public static float deltaTime { get { return Scene.step; } }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }
}
