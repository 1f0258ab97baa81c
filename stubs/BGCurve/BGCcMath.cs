// Stand-in for BG Curve's math component (BansheeGz.BGSpline.Components.BGCcMath): length and positions along the curve.
using System;
using System.Collections.Generic;
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
    public class BGCcMath : MonoBehaviour
    {
        internal const int SamplesPerSection = 100;

        public float GetDistance()
        {
            BGCurve curve = GetComponent<BGCurve>();
            if (curve == null) return 0f;
            return (float)Table(curve).Total;
        }

        // ratio 0..1 of the curve's length from its first point; a world position.
        public Vector3 CalcPositionByDistanceRatio(float distanceRatio)
        {
            BGCurve curve = GetComponent<BGCurve>();
            if (curve == null) return transform.position;
            List<BGCurvePoint> points = curve.PointList;
            if (points.Count == 0) return curve.transform.position;
            if (points.Count == 1) return curve.ToWorld(points[0].positionLocal);

            LengthTable table = Table(curve);
            double ratio = Math.Clamp(distanceRatio, 0f, 1f);
            double distance = ratio * table.Total;
            double[] cum = table.Cumulative;

            // First sample whose cumulative length reaches the distance.
            int lo = 1, hi = cum.Length - 1;
            while (lo < hi)
            {
                int mid = (lo + hi) / 2;
                if (cum[mid] < distance) lo = mid + 1;
                else hi = mid;
            }
            double segment = cum[lo] - cum[lo - 1];
            double f = segment > 0 ? (distance - cum[lo - 1]) / segment : 0;
            int sample = lo - 1;
            int section = sample / SamplesPerSection;
            double t = (sample % SamplesPerSection + f) / SamplesPerSection;
            return curve.ToWorld(Evaluate(points[section], points[section + 1], (float)t));
        }

        internal static Vector3 Evaluate(BGCurvePoint a, BGCurvePoint b, float t)
        {
            Vector3 p0 = a.positionLocal;
            Vector3 p1 = Add(a.positionLocal, a.controlSecondLocal);
            Vector3 p2 = Add(b.positionLocal, b.controlFirstLocal);
            Vector3 p3 = b.positionLocal;
            float u = 1f - t;
            float w0 = u * u * u, w1 = 3f * u * u * t, w2 = 3f * u * t * t, w3 = t * t * t;
            return new Vector3(
                w0 * p0.x + w1 * p1.x + w2 * p2.x + w3 * p3.x,
                w0 * p0.y + w1 * p1.y + w2 * p2.y + w3 * p3.y,
                w0 * p0.z + w1 * p1.z + w2 * p2.z + w3 * p3.z);
        }

        static Vector3 Add(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);

        sealed class LengthTable
        {
            internal int version = -1;
            internal BGCurve curve;
            internal double[] Cumulative = new double[1];
            internal double Total;
        }

        [NonSerialized] LengthTable table;

        // Cumulative lengths at each sample of each section, remade when the curve changes.
        LengthTable Table(BGCurve curve)
        {
            if (table != null && ReferenceEquals(table.curve, curve) && table.version == curve.version) return table;
            List<BGCurvePoint> points = curve.PointList;
            int sections = Math.Max(0, points.Count - 1);
            var cum = new double[sections * SamplesPerSection + 1];
            double total = 0;
            int k = 1;
            for (int s = 0; s < sections; s++)
            {
                Vector3 prev = points[s].positionLocal;
                for (int i = 1; i <= SamplesPerSection; i++)
                {
                    Vector3 p = Evaluate(points[s], points[s + 1], i / (float)SamplesPerSection);
                    double dx = p.x - prev.x, dy = p.y - prev.y, dz = p.z - prev.z;
                    total += Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    cum[k++] = total;
                    prev = p;
                }
            }
            table = new LengthTable { version = curve.version, curve = curve, Cumulative = cum, Total = total };
            return table;
        }
    }
}
