// Stand-in for Unity's Vector2, Vector3, Quaternion, Color, Mathf and Random: only the members this
// project calls. A Quaternion here holds Euler angles.
namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public static float Distance(Vector2 a, Vector2 b)
        {
            return System.MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    /// <summary>
    /// Equality comes from the record and is exact; Unity's Vector3 == counts vectors within about
    /// 1e-5 of each other as equal.
    /// </summary>
    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public void Normalize()
        {
            float length = System.MathF.Sqrt(x * x + y * y + z * z);
            this = length > 0 ? this * (1 / length) : zero;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }
    }

    public record struct Quaternion(Vector3 eulerAngles)
    {
        public static Quaternion identity
        {
            get { return default; }
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(new Vector3(x, y, z));
        }
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white
        {
            get { return new Color(1, 1, 1); }
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;

        public static float Atan2(float y, float x)
        {
            return System.MathF.Atan2(y, x);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        public static float Abs(float f)
        {
            return System.MathF.Abs(f);
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// Never returns 1 here, as NextDouble excludes it; Unity's Random.value can return both 0
        /// and 1.
        /// </summary>
        public static float value
        {
            get { return (float)generator.NextDouble(); }
        }

        // The maximum is exclusive, as in Unity's int overload.
        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }
    }
}
