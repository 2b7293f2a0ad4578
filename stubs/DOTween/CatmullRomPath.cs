// Stand-in for DOTween's Catmull-Rom path math used by DOPath (DOTween is not part of this project).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A Catmull-Rom curve through a start point and waypoints, read by distance along the curve
    /// so that a tween moves along it at an even speed.
    /// </summary>
    internal sealed class CatmullRomPath
    {
        const int SamplesPerSegment = 16;

        Vector3[] _points = new Vector3[0];
        float[] _sampleLengths = new float[0];
        float _totalLength;

        internal void Build(Vector3 start, Vector3[] waypoints)
        {
            _points = new Vector3[waypoints.Length + 1];
            _points[0] = start;
            Array.Copy(waypoints, 0, _points, 1, waypoints.Length);

            int segments = _points.Length - 1;
            _sampleLengths = new float[segments * SamplesPerSegment + 1];
            _totalLength = 0f;
            if (segments <= 0)
            {
                return;
            }
            Vector3 previous = _points[0];
            for (int i = 1; i < _sampleLengths.Length; i++)
            {
                Vector3 p = PointAt((float)i / (_sampleLengths.Length - 1));
                _totalLength += Distance(previous, p);
                _sampleLengths[i] = _totalLength;
                previous = p;
            }
        }

        /// <summary>The point at the given fraction 0..1 of the curve's length.</summary>
        internal Vector3 Evaluate(float fraction)
        {
            if (_points.Length == 0)
            {
                return new Vector3(0f, 0f, 0f);
            }
            if (_points.Length == 1 || _totalLength <= 0f)
            {
                return _points[fraction >= 1f ? _points.Length - 1 : 0];
            }
            if (fraction <= 0f)
            {
                return _points[0];
            }
            if (fraction >= 1f)
            {
                return _points[_points.Length - 1];
            }

            float wanted = fraction * _totalLength;
            int index = Array.BinarySearch(_sampleLengths, wanted);
            if (index < 0)
            {
                index = ~index;
            }
            if (index <= 0)
            {
                return _points[0];
            }
            float before = _sampleLengths[index - 1];
            float after = _sampleLengths[index];
            float part = after > before ? (wanted - before) / (after - before) : 0f;
            float samples = _sampleLengths.Length - 1;
            return PointAt((index - 1 + part) / samples);
        }

        /// <summary>The point at the given fraction 0..1 of the curve's parameter (segments equal).</summary>
        Vector3 PointAt(float t)
        {
            int segments = _points.Length - 1;
            float scaled = t * segments;
            int segment = (int)Math.Floor(scaled);
            if (segment >= segments)
            {
                segment = segments - 1;
            }
            if (segment < 0)
            {
                segment = 0;
            }
            float u = scaled - segment;

            Vector3 p1 = _points[segment];
            Vector3 p2 = _points[segment + 1];
            // The ends are extended by mirroring their neighbour, so the curve starts and ends on them.
            Vector3 p0 = segment > 0 ? _points[segment - 1] : Mirror(p1, p2);
            Vector3 p3 = segment + 2 < _points.Length ? _points[segment + 2] : Mirror(p2, p1);

            return new Vector3(
                CatmullRom(p0.x, p1.x, p2.x, p3.x, u),
                CatmullRom(p0.y, p1.y, p2.y, p3.y, u),
                CatmullRom(p0.z, p1.z, p2.z, p3.z, u));
        }

        static Vector3 Mirror(Vector3 end, Vector3 neighbour)
        {
            return new Vector3(2f * end.x - neighbour.x, 2f * end.y - neighbour.y, 2f * end.z - neighbour.z);
        }

        static float CatmullRom(float p0, float p1, float p2, float p3, float u)
        {
            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }

        static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.x - b.x;
            float dy = a.y - b.y;
            float dz = a.z - b.z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
