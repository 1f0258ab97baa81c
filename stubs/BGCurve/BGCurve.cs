// Stand-in for BG Curve's curve and its points (BansheeGz.BGSpline.Curve.BGCurve, BGCurvePoint).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGSpline.Curve
{
    // A chain of points joined by cubic Bezier sections; points are kept relative to the curve's object.
    public class BGCurve : MonoBehaviour
    {
        [SerializeField] private List<BGCurvePoint> points = new List<BGCurvePoint>();

        // Bumped on every change, so components know when to recompute.
        internal int version;

        internal List<BGCurvePoint> PointList
        {
            get
            {
                if (points == null) points = new List<BGCurvePoint>();
                return points;
            }
        }

        public BGCurvePoint AddPoint(BGCurvePoint point)
        {
            if (point == null) return null;
            PointList.Add(point);
            version++;
            return point;
        }

        public void Clear()
        {
            PointList.Clear();
            version++;
        }

        internal Vector3 ToWorld(Vector3 local) => transform.TransformPoint(local);

        internal Vector3 ToLocal(Vector3 world) => transform.InverseTransformPoint(world);
    }

    [Serializable]
    public class BGCurvePoint
    {
        public enum ControlTypeEnum
        {
            BezierSymmetrical,
            BezierIndependant
        }

        internal Vector3 positionLocal;
        internal Vector3 controlFirstLocal;   // handle before the point, relative to it
        internal Vector3 controlSecondLocal;  // handle after the point, relative to it

        // controlFirst/controlSecond: handles relative to the point, or world positions when
        // useWorldCoordinates (then position is a world position too). A symmetrical point mirrors
        // its first handle for the second.
        public BGCurvePoint(BGCurve curve, Vector3 position, ControlTypeEnum controlType, Vector3 controlFirst, Vector3 controlSecond,
            bool useWorldCoordinates = false)
        {
            if (useWorldCoordinates && curve != null)
            {
                positionLocal = curve.ToLocal(position);
                controlFirst = Sub(curve.ToLocal(controlFirst), positionLocal);
                controlSecond = Sub(curve.ToLocal(controlSecond), positionLocal);
            }
            else
            {
                positionLocal = position;
            }
            controlFirstLocal = controlFirst;
            controlSecondLocal = controlType == ControlTypeEnum.BezierSymmetrical
                ? new Vector3(-controlFirst.x, -controlFirst.y, -controlFirst.z)
                : controlSecond;
        }

        static Vector3 Sub(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }
}
