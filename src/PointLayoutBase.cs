/*
 * Defines the contract for placing a sequence's notes on screen: PreInitialize sets up state for a
 * layout, CreatePoint puts one note into the shared notes array and returns its connecting curve,
 * and GenerateStartPoint returns a point derived from the notes. GenerateCurve gives a default
 * connector with fixed symmetrical Bézier handles that subclasses can replace. Each curve gets a
 * line renderer 0.18 wide on the background layer at order 10.
 */
using UnityEngine;

public abstract class PointLayoutBase : MonoBehaviour
{
    public abstract void PreInitialize();
    public abstract void CreatePoint(int globalNoteId, int noteIndex, GameObject displayNotePrefab, KaraokeReader.KaraokeSequence sequence, ref RandotDisplayNote[] notes, out RandotDisplayNote outNote, out BansheeGz.BGSpline.Curve.BGCurve outCurve);
    public abstract Vector3 GenerateStartPoint(ref RandotDisplayNote[] notes, int noteIdOffset);

    public delegate void PointPositionDelegate(int noteIndex, GameObject displayNotePrefab, KaraokeReader.KaraokeSequence sequence, out RandotDisplayNote outNote, out BansheeGz.BGSpline.Curve.BGCurve outCurve);

    protected virtual GameObject GenerateCurve(Vector3 startPoint, Vector3 endPoint)
    {
        GameObject go = new GameObject("Curve");
        BansheeGz.BGSpline.Curve.BGCurve curve = go.AddComponent<BansheeGz.BGSpline.Curve.BGCurve>();

        // The same fixed handles are used at both ends, so the curve has the same S-bend wherever
        // its end points are.
        Vector3 cp1 = new Vector3(-0.5f, 0.5f, 0);
        Vector3 cp2 = new Vector3(0.5f, -0.5f, 0);

        curve.AddPoint(new BansheeGz.BGSpline.Curve.BGCurvePoint(curve, startPoint, BansheeGz.BGSpline.Curve.BGCurvePoint.ControlTypeEnum.BezierSymmetrical, cp1, cp2));
        curve.AddPoint(new BansheeGz.BGSpline.Curve.BGCurvePoint(curve, endPoint, BansheeGz.BGSpline.Curve.BGCurvePoint.ControlTypeEnum.BezierSymmetrical, cp1, cp2));

        BansheeGz.BGSpline.Components.BGCcMath math = go.AddComponent<BansheeGz.BGSpline.Components.BGCcMath>();
        BansheeGz.BGSpline.Components.BGCcVisualizationLineRenderer lineRenderer = go.AddComponent<BansheeGz.BGSpline.Components.BGCcVisualizationLineRenderer>();
        lineRenderer.LineRenderer.widthMultiplier = 0.18f;
        lineRenderer.LineRenderer.sortingOrder = 10;
        lineRenderer.LineRenderer.sortingLayerName = SortingLayers.Background;

        return go;
    }
}
