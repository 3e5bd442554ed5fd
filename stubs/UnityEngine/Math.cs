// Stand-in for the Unity engine's math types: only the members that the project calls, doing the
// real arithmetic (System.Numerics does the quaternion work).
using System;
using System.Globalization;

namespace UnityEngine
{
  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero => new Vector2(0, 0);

    public static Vector2 operator *(float d, Vector2 v) => new Vector2(d * v.x, d * v.y);

    public override string ToString() => Format.Of(x, y);
  }

  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0, 0, 0);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(float d, Vector3 v) => new Vector3(d * v.x, d * v.y, d * v.z);

    /// <summary>
    /// t is clamped to 0..1.
    /// </summary>
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
      t = Math.Clamp(t, 0, 1);
      return a + t * (b - a);
    }

    public override string ToString() => Format.Of(x, y, z);
  }

  public struct Vector4
  {
    public float x;
    public float y;
    public float z;
    public float w;

    public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public Vector4(float x, float y) : this(x, y, 0, 0) { }

    public static Vector4 zero => new Vector4(0, 0, 0, 0);

    /// <summary>
    /// t is clamped to 0..1.
    /// </summary>
    public static Vector4 Lerp(Vector4 a, Vector4 b, float t)
    {
      t = Math.Clamp(t, 0, 1);
      return new Vector4(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w));
    }

    public override string ToString() => Format.Of(x, y, z, w);
  }

  public struct Quaternion
  {
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    /// <summary>
    /// A rotation of angle degrees about axis.
    /// </summary>
    public static Quaternion AngleAxis(float angle, Vector3 axis)
      => From(System.Numerics.Quaternion.CreateFromAxisAngle(
        System.Numerics.Vector3.Normalize(new System.Numerics.Vector3(axis.x, axis.y, axis.z)), angle * Mathf.Deg2Rad));

    /// <summary>
    /// t is clamped to 0..1.
    /// </summary>
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
      => From(System.Numerics.Quaternion.Slerp(a.ToNumerics(), b.ToNumerics(), Math.Clamp(t, 0, 1)));

    public static Quaternion operator *(Quaternion a, Quaternion b)
      => From(System.Numerics.Quaternion.Multiply(a.ToNumerics(), b.ToNumerics()));

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      var r = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(v.x, v.y, v.z), q.ToNumerics());
      return new Vector3(r.X, r.Y, r.Z);
    }

    public override string ToString() => Format.Of(x, y, z, w);

    System.Numerics.Quaternion ToNumerics() => new System.Numerics.Quaternion(x, y, z, w);
    static Quaternion From(System.Numerics.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);
  }

  public struct Color
  {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color white => new Color(1, 1, 1, 1);
    /// <summary>
    /// Unity's Color.yellow is (1, 0.92, 0.016, 1), but this stub gives pure (1, 1, 0, 1).
    /// </summary>
    public static Color yellow => new Color(1, 1, 0, 1);

    public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
    public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

    /// <summary>
    /// Unity prints a Color as "RGBA(r, g, b, a)" with three decimals, but this stub prints "(r, g,
    /// b, a)" with two.
    /// </summary>
    public override string ToString() => Format.Of(r, g, b, a);
  }

  public struct Color32
  {
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
  }

  public static class Mathf
  {
    public const float PI = MathF.PI;
    public const float Deg2Rad = MathF.PI / 180f;
    public const float Rad2Deg = 180f / MathF.PI;

    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Tan(float f) => MathF.Tan(f);
    public static float Asin(float f) => MathF.Asin(f);
    public static float Acos(float f) => MathF.Acos(f);
    public static float Atan(float f) => MathF.Atan(f);
    public static float Log10(float f) => MathF.Log10(f);
    public static float Log(float f) => MathF.Log(f);
    public static float Abs(float f) => MathF.Abs(f);
  }

  static class Format
  {
    public static string Of(params float[] values)
      => "(" + string.Join(", ", Array.ConvertAll(values, v => v.ToString("F2", CultureInfo.InvariantCulture))) + ")";
  }
}
