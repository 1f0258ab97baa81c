/*
 * Scatters note markers over a grid of points inside the main camera's orthographic bounds.
 * PreInitialize builds the candidate list, leaving out the outer two rows and columns. Each
 * CreatePoint call places one note on a randomly chosen remaining grid point, jitters it, and
 * removes that point so no two notes share it. PreInitialize must run before any CreatePoint.
 */
using UnityEngine;
using System.Collections.Generic;
using BansheeGz.BGSpline.Curve;
using static KaraokeReader;

public class PointRandomPos : PointLayoutBase {

	[SerializeField] private int rows = 6;
	[SerializeField] private int columns = 10;

	private List<Vector2> _positionList;

	public override void PreInitialize() {
		Bounds cameraBounds = CameraTools.OrthographicBounds(Camera.main);

		_positionList = new List<Vector2>();

		// With the defaults (rows 6, columns 10) this keeps rows 2–3 and columns 2–7, giving 12
		// candidate points, which is also the most notes that can be placed.
		for (int row = 2; row < rows - 2; row++) {
			for (int col = 2; col < columns - 2; col++) {
				_positionList.Add(GetPointInGrid(cameraBounds, rows, columns, row, col));
			}
		}
	}

	private Vector2 GetPointInGrid(Bounds bound, int rows, int columns, int row, int col) {
		// Example: bounds 20 wide with min x -10, 10 columns, col 2 gives 20 / 10 * 2 - 10 = -6.
		float x = bound.size.x / columns * col + bound.min.x;
		float y = bound.size.y / rows * row + bound.min.y;

		return new Vector2(x, y);
	}

	public override void CreatePoint(int globalNoteId, int noteIndex, GameObject displayNotePrefab, 
									 KaraokeSequence sequence, ref RandotDisplayNote[] notes, 
									 out RandotDisplayNote outNote, out BGCurve outCurve) {
		GameObject noteObject = Instantiate(displayNotePrefab, Vector3.zero, Quaternion.identity);
		noteObject.name = "LNote" + noteIndex;

		RandotDisplayNote displayNote = noteObject.GetComponent<RandotDisplayNote>();
		if (displayNote) {
			displayNote.SetText(sequence.Notes[noteIndex].ToString());
		}

		// The integer Random.Range excludes its upper bound, so the index is valid while the list
		// is not empty.
		int positionIndex = Random.Range(0, _positionList.Count);

		Vector3 pos = _positionList[positionIndex];
		pos += new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		// Keeps the prefab's depth; only x and y come from the grid.
		pos.z = displayNote.transform.position.z;

		// Removing the used point stops later notes from landing on it.
		_positionList.RemoveAt(positionIndex);
		displayNote.transform.position = pos;
		displayNote.OriginalPosition = displayNote.transform.position;

		float karaokeDuration = sequence.GetTotalNoteDuration();
		float noteTimeST = ((sequence.LeaderNoteTimes[noteIndex] - sequence.LeaderNoteTimes[0]) / 
							karaokeDuration);
		displayNote.Hide();

		outNote = displayNote;
		notes[globalNoteId] = displayNote;

		// A curve joins this note to the one in the previous global slot, so notes must be created
		// in order; the first note of a sequence gets none.
		if (noteIndex > 0) {
			GameObject curveObject = GenerateCurve(
				notes[globalNoteId - 1].transform.position, notes[globalNoteId].transform.position);

			outCurve = curveObject.GetComponent<BGCurve>();
		}
		else {
			outCurve = null;
		}
	}

	public override Vector3 GenerateStartPoint(ref RandotDisplayNote[] notes, int noteIdOffset) {
		// The start point is pushed 3 units back from the first note, away from the second, along
		// the line joining them.
		Vector3 startPoint = notes[noteIdOffset].transform.position;

		if (notes.Length > 1) {
			Vector3 directionVector = 
				(startPoint - notes[noteIdOffset + 1].transform.position).normalized;
			startPoint += directionVector * 3.0f;
		}

		return startPoint;
	}
}
