// Part of the HOTween stand-in: tweened values as arrays of floats (a number, or the float fields of a
// vector or colour struct), and paths through them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Holoville.HOTween
{
    internal static class Values
    {
        static FieldInfo[] Fields(Type type)
        {
            return Array.FindAll(type.GetFields(BindingFlags.Public | BindingFlags.Instance), f => f.FieldType == typeof(float));
        }

        internal static float[] ToFloats(object value)
        {
            if (value is IConvertible)
            {
                return new float[] { Convert.ToSingle(value) };
            }
            FieldInfo[] fields = Fields(value.GetType());
            float[] v = new float[fields.Length];
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = (float)fields[i].GetValue(value);
            }
            return v;
        }

        internal static object FromFloats(float[] v, Type type)
        {
            if (type == typeof(int))
            {
                return (int)Math.Round(v[0]);
            }
            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(v[0], type);
            }
            object value = Activator.CreateInstance(type);
            FieldInfo[] fields = Fields(type);
            for (int i = 0; i < fields.Length; i++)
            {
                fields[i].SetValue(value, v[i]);
            }
            return value;
        }

        internal static float[] Lerp(float[] a, float[] b, float t)
        {
            float[] v = new float[a.Length];
            for (int i = 0; i < v.Length; i++)
            {
                v[i] = a[i] + (b[i] - a[i]) * t;
            }
            return v;
        }

        internal static float Distance(float[] a, float[] b)
        {
            double sum = 0;
            for (int i = 0; i < a.Length; i++)
            {
                sum += (b[i] - a[i]) * (b[i] - a[i]);
            }
            return (float)Math.Sqrt(sum);
        }

        internal static float Length(float[][] path)
        {
            float length = 0;
            for (int i = 1; i < path.Length; i++)
            {
                length += Distance(path[i - 1], path[i]);
            }
            return length;
        }

        // The point at part t (0..1) of the way along a polyline, by length.
        internal static float[] OnPath(float[][] path, float t)
        {
            float left = Math.Clamp(t, 0, 1) * Length(path);
            for (int i = 1; i < path.Length; i++)
            {
                float d = Distance(path[i - 1], path[i]);
                if (left <= d && d > 0)
                {
                    return Lerp(path[i - 1], path[i], left / d);
                }
                left -= d;
            }
            return path[path.Length - 1];
        }

        // A curve through the given points (Catmull-Rom), as a polyline of short pieces.
        internal static float[][] Curve(float[][] points)
        {
            const int pieces = 16;
            List<float[]> line = new List<float[]> { points[0] };
            for (int i = 0; i + 1 < points.Length; i++)
            {
                float[] p0 = points[Math.Max(i - 1, 0)], p1 = points[i], p2 = points[i + 1], p3 = points[Math.Min(i + 2, points.Length - 1)];
                for (int k = 1; k <= pieces; k++)
                {
                    float t = (float)k / pieces, t2 = t * t, t3 = t2 * t;
                    float[] v = new float[p1.Length];
                    for (int c = 0; c < v.Length; c++)
                    {
                        v[c] = 0.5f * (2 * p1[c] + (p2[c] - p0[c]) * t + (2 * p0[c] - 5 * p1[c] + 4 * p2[c] - p3[c]) * t2
                            + (3 * p1[c] - p0[c] - 3 * p2[c] + p3[c]) * t3);
                    }
                    line.Add(v);
                }
            }
            return line.ToArray();
        }
    }
}
