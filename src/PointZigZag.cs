/*
 * Lays a sequence of notes along a straight line through the centre of the camera bounds, in a
 * randomly chosen horizontal or vertical direction. Each note is pushed off the line to alternate
 * sides, so the notes form a zigzag. PreInitialize picks the direction and sets the movement and
 * perpendicular offset vectors. CreatePoint is then called once per note in order, because each
 * call flips the offset side and uses the previous note to build a connecting Bézier curve. When
 * _expanding is set, the radius used for the curve handles grows with every note.
 */
using UnityEngine;
using BansheeGz.BGSpline.Curve;
using BansheeGz.BGSpline.Components;
using static KaraokeReader;

public class PointZigZag : PointLayoutBase {
	[SerializeField] private bool _expanding;
	[SerializeField] private float _initialRadius = 1.0f;

	private float _startAngle;
	private float _radius = 3.5f;
	private float _angleStep;
	private float _currentAngle;
	private float _coveredAngle = 360.0f; // Circle
	private int _alternating = 0;
	private GridGameController.Direction _direction = GridGameController.Direction.Left;

	private Vector3 _moveVector;
	private Vector3 _offsetDir;

	public override void PreInitialize() {
		// Get random direction
		_direction = (GridGameController.Direction)
		Random.Range(0, System.Enum.GetValues(typeof(GridGameController.Direction)).Length);

		// For horizontal movement the zigzag offsets are vertical, and for vertical movement they
		// are horizontal.
		if (_direction == GridGameController.Direction.Left) {
			_moveVector = Vector3.left;
			_offsetDir = Vector3.up;
		}
		else if (_direction == GridGameController.Direction.Right) {
			_moveVector = Vector3.right;
			_offsetDir = Vector3.up;
		}
		else if (_direction == GridGameController.Direction.Up) {
			_moveVector = Vector3.up;
			_offsetDir = Vector3.left;
		}
		else if (_direction == GridGameController.Direction.Down) {
			_moveVector = Vector3.down;
			_offsetDir = Vector3.left;
		}
	}

	public override void CreatePoint(int globalNoteId, int noteIndex, GameObject displayNotePrefab, 
									 KaraokeSequence sequence, ref RandotDisplayNote[] notes, 
									 out RandotDisplayNote outNote, out BGCurve outCurve) {
		Vector3 centerOfScreen = Camera.main.transform.position;
		centerOfScreen.z = 0.0f;

		int noteCount = sequence.NoteCount;

		// This is the fraction of the camera span between neighbouring notes, so the whole line
		// covers 70% of the width for horizontal runs and 60% of the height for vertical ones.
		// With 8 notes a horizontal run gives 0.7 / 7 = 0.1.
		float offsetStep = (_direction == GridGameController.Direction.Left || 
							_direction == GridGameController.Direction.Right) 
					? 0.7f / (sequence.NoteCount - 1) : 0.6f / (sequence.NoteCount - 1);
		// cameraWidth is the span along the movement axis and cameraHeight is the span across it.
		float cameraWidth = (_direction == GridGameController.Direction.Left || 
							 _direction == GridGameController.Direction.Right) 
					? CameraTools.OrthographicBounds(Camera.main).size.x
					: CameraTools.OrthographicBounds(Camera.main).size.y;
		float cameraHeight = (_direction == GridGameController.Direction.Left ||
							  _direction == GridGameController.Direction.Right)
					? CameraTools.OrthographicBounds(Camera.main).size.y
					: CameraTools.OrthographicBounds(Camera.main).size.x;

		float vectorOffset = cameraWidth * offsetStep;


		// Starts half the line's length behind the centre so the line is centred. For example, a
		// width of 20 with 8 notes gives a total length of 14, a start 7 units back, and a spacing
		// of 2.
		Vector3 startPoint = CameraTools.OrthographicBounds(Camera.main).center +
			0.5f * offsetStep * (sequence.NoteCount - 1) * -_moveVector * cameraWidth;
		startPoint.z = 0.0f;

		startPoint = startPoint + noteIndex * vectorOffset * _moveVector;
		// The sideways offset is 10%–30% of the cross span.
		Vector3 displayNotePos = startPoint + _offsetDir * Random.Range(0.1f, 0.3f) * cameraHeight;
		// Flipping the offset here makes the next note go to the opposite side.
		_offsetDir = -_offsetDir;

		GameObject noteObject = Instantiate(displayNotePrefab, displayNotePos, Quaternion.identity);
		noteObject.name = "LNote" + globalNoteId;

		RandotDisplayNote displayNote = noteObject.GetComponent<RandotDisplayNote>();
		// Physics is turned off so the note stays where it was placed.
		noteObject.GetComponent<Rigidbody2D>().simulated = false;

		if (displayNote) {
			displayNote.SetText(sequence.Notes[noteIndex].ToString());
			displayNote.OriginalPosition = displayNote.transform.position;
		}

		displayNote.Hide();

		outNote = displayNote;
		notes[globalNoteId] = displayNote;

		if (noteIndex > 0) {
			GameObject curveObject = GenerateCurve(
				notes[globalNoteId - 1].transform.position, notes[globalNoteId].transform.position);

			outCurve = curveObject.GetComponent<BGCurve>();
		}
		else {
			outCurve = null;
		}

		if (_expanding) {
			// Over a whole sequence the radius grows by a total of 2.5.
			_radius += 2.5f / noteCount;
		}
	}

	public override Vector3 GenerateStartPoint(ref RandotDisplayNote[] notes, int noteIdOffset) {
		Vector3 startPoint = notes[noteIdOffset].transform.position;

		if (notes.Length > 1) {
			Vector3 directionVector = 
				(startPoint - notes[noteIdOffset + 1].transform.position).normalized;
			startPoint += directionVector * 3.0f;
		}

		return startPoint;
	}

	/// <summary>
	/// Builds a two-point curve whose handles follow the standard cubic Bézier approximation of a
	/// circular arc. For a unit arc of angle θ, the first handle is (1, 4/3·tan(θ/4)), and the
	/// second is the mirrored handle at the arc's end. Both handles are scaled by half of _radius
	/// and rotated by _currentAngle minus _angleStep.
	/// </summary>
	protected override GameObject GenerateCurve(Vector3 startPoint, Vector3 endPoint) {
		GameObject curveObject = new GameObject("BCurve");
		BGCurve curve = curveObject.AddComponent<BGCurve>();

		Vector2 controlPoint1;
		Vector2 controlPoint2;

		controlPoint1 = new Vector2();
		controlPoint2 = new Vector2();

		// Converts degrees to radians.
		float deltaAngle = _angleStep * Mathf.PI / 180;

		controlPoint1.x = 1.0f;
		controlPoint1.y = 4.0f / 3.0f * Mathf.Tan(deltaAngle / 4.0f);

		controlPoint2.x = Mathf.Cos(deltaAngle) + controlPoint1.y * Mathf.Sin(deltaAngle);
		controlPoint2.y = Mathf.Sin(deltaAngle) - controlPoint1.y * Mathf.Cos(deltaAngle);

		controlPoint1 *= 0.5f * _radius;
		controlPoint2 *= 0.5f * _radius;

		float actualAngle = _currentAngle - _angleStep;

		controlPoint1 = controlPoint1.Rotate(actualAngle);
		controlPoint2 = controlPoint2.Rotate(actualAngle);

		// Each point uses the same vector for both of its control handles.
		curve.AddPoint(new BGCurvePoint(curve, startPoint, BGCurvePoint.ControlTypeEnum.BezierIndependant, controlPoint1, controlPoint1, false));
		curve.AddPoint(new BGCurvePoint(curve, endPoint, BGCurvePoint.ControlTypeEnum.BezierIndependant, controlPoint2, controlPoint2, false));

		BGCcMath math = curveObject.AddComponent<BGCcMath>();

		BGCcVisualizationLineRenderer lineRenderer = curveObject.AddComponent<BGCcVisualizationLineRenderer>();
		// The line is drawn with a fixed width, in the background sorting layer at order 10.
		lineRenderer.LineRenderer.widthMultiplier = 0.18f;
		lineRenderer.LineRenderer.sortingOrder = 10;
		lineRenderer.LineRenderer.sortingLayerName = SortingLayers.Background;

		return curveObject;
	}
}
