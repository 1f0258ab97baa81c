// Stand-in for BG Curve's line drawing component (BansheeGz.BGSpline.Components.BGCcVisualizationLineRenderer).
using System.Collections.Generic;
using BansheeGz.BGSpline.Curve;
using UnityEngine;

namespace BansheeGz.BGSpline.Components
{
    // Keeps the LineRenderer on its object filled with world points along the curve.
    [RequireComponent(typeof(LineRenderer))]
    public class BGCcVisualizationLineRenderer : MonoBehaviour
    {
        internal const int PointsPerSection = 20;

        public LineRenderer LineRenderer
        {
            get
            {
                LineRenderer line = GetComponent<LineRenderer>();
                if (line == null) line = gameObject.AddComponent<LineRenderer>();
                return line;
            }
        }

        void Awake()
        {
            Fill();
        }

        void Update()
        {
            Fill();
        }

        internal void Fill()
        {
            BGCurve curve = GetComponent<BGCurve>();
            if (curve == null) return;
            LineRenderer line = LineRenderer;
            List<BGCurvePoint> points = curve.PointList;
            if (points.Count < 2)
            {
                line.positionCount = points.Count;
                if (points.Count == 1) line.SetPosition(0, curve.ToWorld(points[0].positionLocal));
                return;
            }
            int sections = points.Count - 1;
            line.positionCount = sections * PointsPerSection + 1;
            line.SetPosition(0, curve.ToWorld(points[0].positionLocal));
            int k = 1;
            for (int s = 0; s < sections; s++)
            {
                for (int i = 1; i <= PointsPerSection; i++)
                {
                    line.SetPosition(k++, curve.ToWorld(BGCcMath.Evaluate(points[s], points[s + 1], i / (float)PointsPerSection)));
                }
            }
        }
    }
}
