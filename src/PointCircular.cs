/*
 * Lays out the notes of a sequence on a circle around the main camera's x and y, one note per
 * equal angle step. PreInitialize picks a radius and a random angle offset. Then CreatePoint
 * places each note, stores it in the shared notes array and joins it to the previous note with a
 * Bézier arc from GenerateCurve. In expanding mode the radius grows with each note, so the notes
 * form a spiral. GenerateCurve reads the angle and radius that the latest CreatePoint call set, so
 * it must run right after that call.
 */
using UnityEngine;

public class PointCircular : PointLayoutBase
{
    [SerializeField] private bool _expanding;

    private float _startAngle;
    private float _angleStep;

    private float _currentAngle;
    [SerializeField] private float _initialRadius = 1;

    private float _angleOffset;
    private float _radius = 3.5f;

    /// <summary>
    /// With 360 the notes of a sequence spread over a full turn.
    /// </summary>
    private readonly float _coveredAngle = 360;


    public override void PreInitialize()
    {
        // Expanding layouts start at the serialized radius; the others use one fixed random radius
        // from 1.8 to 3.5.
        if(_expanding)
            _radius = _initialRadius;
        else
            _radius = Random.Range(1.8f, 3.5f);

        _angleOffset = Random.Range(0f, 180f);
    }

    public override void CreatePoint(int globalNoteId, int noteIndex, GameObject displayNotePrefab, KaraokeReader.KaraokeSequence sequence, ref RandotDisplayNote[] notes, out RandotDisplayNote outNote, out BansheeGz.BGSpline.Curve.BGCurve outCurve)
    {
        Vector3 currentPosition = Camera.main.transform.position;
        currentPosition.z = 0;
        int noteCount = sequence.NoteCount;

        _angleStep = _coveredAngle / noteCount;
        // For 8 notes, index 2 and an offset of 30, the angle is _startAngle + 45·2 + 30, which is
        // 120° when _startAngle is 0. At radius 3 this gives a delta of about (-1.5, 2.6).
        _currentAngle = _startAngle + (_coveredAngle / noteCount) * noteIndex + _angleOffset;

        float cosine = _radius * Mathf.Cos(_currentAngle * Mathf.Deg2Rad);
        float sine = _radius * Mathf.Sin(_currentAngle * Mathf.Deg2Rad);

        Vector3 delta = new Vector3(cosine, sine, 0);
        Vector3 newPos = currentPosition + delta;

        GameObject noteGo = Instantiate(displayNotePrefab, newPos, Quaternion.identity);
        noteGo.name = "LNote" + globalNoteId;
        RandotDisplayNote newDisplayNote = noteGo.GetComponent<RandotDisplayNote>();
        // Turning physics simulation off keeps the note at the place just computed.
        noteGo.GetComponent<Rigidbody2D>().simulated = false;

        if (newDisplayNote)
        {
            newDisplayNote.SetText(sequence.Notes[noteIndex].ToString());
            newDisplayNote.OriginalPosition = newDisplayNote.transform.position;
        }

        newDisplayNote.Hide();

        outNote = newDisplayNote;
        // Notes are stored by global id, so the previous note of the same sequence is at
        // globalNoteId - 1.
        notes[globalNoteId] = newDisplayNote;

        // The first note of a sequence gets no incoming curve, so outCurve is null for it.
        if (noteIndex > 0)
        {
            GameObject curveObject = GenerateCurve(notes[globalNoteId - 1].transform.position, notes[globalNoteId].transform.position);
            outCurve = curveObject.GetComponent<BansheeGz.BGSpline.Curve.BGCurve>();
        }
        else
            outCurve = null;

        // The radius grows after the curve is built, by 2.5 spread over all notes, so after the
        // last note it is 2.5 larger than at the start.
        if(_expanding)
            _radius += 2.5f / noteCount;
    }

    public override Vector3 GenerateStartPoint(ref RandotDisplayNote[] notes, int noteIdOffset)
    {
        Vector3 position = notes[noteIdOffset].transform.position;
        // The start point lies 3 units past the first note, on the line from the second note
        // through the first. With the first at (0,0) and the second at (1,0) it is (-3,0).
        if(notes.Length > 1)
            position += (position - notes[noteIdOffset + 1].transform.position).normalized * 3;

        return position;
    }

    protected override GameObject GenerateCurve(Vector3 startPoint, Vector3 endPoint)
    {
        GameObject go = new GameObject("BCurve");
        BansheeGz.BGSpline.Curve.BGCurve curve = go.AddComponent<BansheeGz.BGSpline.Curve.BGCurve>();

        Vector2 cp1 = new Vector2();
        Vector2 cp2 = new Vector2();

        float angleDeg = _angleStep;
        float angle = angleDeg * Mathf.Deg2Rad;

        cp1.x = 1;
        // These are the interior control points of the standard cubic Bézier fit to a unit-circle
        // arc of _angleStep degrees, with k = 4/3·tan(θ/4). For 45° that is about 0.265.
        cp1.y = (4f / 3f) * Mathf.Tan(angle / 4);
        cp2.x = Mathf.Cos(angle) + cp1.y * Mathf.Sin(angle);
        cp2.y = Mathf.Sin(angle) - cp1.y * Mathf.Cos(angle);

        // The handles are scaled to half the radius and turned by angle1 degrees, the angle of the
        // previous note.
        cp1 *= _radius * 0.5f;
        cp2 *= _radius * 0.5f;

        float angle1 = _currentAngle - _angleStep;
        cp1 = VectorTools.Rotate(cp1, angle1);
        cp2 = VectorTools.Rotate(cp2, angle1);

        // Each handle vector is passed as both control points of its own curve point.
        curve.AddPoint(new BansheeGz.BGSpline.Curve.BGCurvePoint(curve, startPoint, BansheeGz.BGSpline.Curve.BGCurvePoint.ControlTypeEnum.BezierIndependant, cp1, cp1));
        curve.AddPoint(new BansheeGz.BGSpline.Curve.BGCurvePoint(curve, endPoint, BansheeGz.BGSpline.Curve.BGCurvePoint.ControlTypeEnum.BezierIndependant, cp2, cp2));

        BansheeGz.BGSpline.Components.BGCcMath math = go.AddComponent<BansheeGz.BGSpline.Components.BGCcMath>();
        BansheeGz.BGSpline.Components.BGCcVisualizationLineRenderer lineRenderer = go.AddComponent<BansheeGz.BGSpline.Components.BGCcVisualizationLineRenderer>();
        lineRenderer.LineRenderer.widthMultiplier = 0.18f;
        lineRenderer.LineRenderer.sortingOrder = 10;
        lineRenderer.LineRenderer.sortingLayerName = SortingLayers.Background;

        return go;
    }
}
