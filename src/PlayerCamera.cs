/*
 * Moves the main camera to follow a focus transform and keeps its orthographic view inside
 * optional scene bounds. Start records the starting orthographic size and looks up four marker
 * objects by name; any marker not found leaves that side unclamped. FocusOnPosition tweens the
 * camera onto a new target over one second and suspends per-frame following until the tween
 * completes. Update then smooth-damps toward the target and pushes the camera back inside each
 * bound.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerCamera : MonoBehaviour {
	[SerializeField] private Transform _focusTransform;
	[SerializeField] private bool _snapToTransform = false;
	private float _originalOrthoSize;

	private Transform _leftBound;
	private Transform _rightBound;
	private Transform _bottomBound;
	private Transform _topBound;

	private const string _leftBoundObjectName = "LeftCamPoint";
	private const string _rightBoundObjectName = "RightCamPoint";
	private const string _bottomBoundObjectName = "BottomCamPoint";
	private const string _topBoundObjectName = "TopCamPoint";

	public int InCameraZoneCount { get; set; }

	public Transform FocusTransform
	{
		get { return _focusTransform; }
		set { _focusTransform = value; }
	}

	public void FocusOnPosition(Transform focusTransform, bool snapped)
	{
		_focusTransform = focusTransform;
		// Following stays off during the move so Update's SmoothDamp does not fight the tween. The
		// snapped argument decides whether following resumes once the tween ends.
		_snapToTransform = false;
		
		Vector3 targetPosition = _focusTransform.position;
		targetPosition.z = Camera.main.transform.position.z;
		Camera.main.transform.DOMove(targetPosition, 1f, false).OnComplete(delegate()
		{
			_snapToTransform = snapped;
		});
	}

	public void RestoreOrthoSize()
	{
		// Running camera tweens are completed first, so the size tween starts from their final
		// values.
		Camera.main.DOComplete();
		Camera.main.DOOrthoSize(_originalOrthoSize, 1f);
	}

	// Use this for initialization
	private void Start () {
		_originalOrthoSize = Camera.main.orthographicSize;

		GameObject findObj = null;

		if ((findObj = GameObject.Find(_leftBoundObjectName)) != null)
		{
			_leftBound = findObj.transform;
		}
		
		findObj = null;
		
		if ((findObj = GameObject.Find(_rightBoundObjectName)) != null)
		{
			_rightBound = findObj.transform;
		}
		
		findObj = null;
		
		if ((findObj = GameObject.Find(_bottomBoundObjectName)) != null)
		{
			_bottomBound = findObj.transform;
		}
		
		findObj = null;
		
		if ((findObj = GameObject.Find(_topBoundObjectName)) != null)
		{
			_topBound = findObj.transform;
		}
	}
	[SerializeField] private float _cameraSmoothTime = 0.4f;
	private Vector3 _velocity = Vector3.zero;

	// Update is called once per frame
	private void Update () {
		if (!_snapToTransform || !_focusTransform)
		{
			return;
		}

		float prevZ = Camera.main.transform.position.z;
		
		Vector3 pos = _focusTransform.position;
		pos.z = prevZ;

		// _velocity carries SmoothDamp's state between frames; the camera closes on the target in
		// roughly _cameraSmoothTime seconds.
		Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, pos, ref _velocity, _cameraSmoothTime);
		
		if (_leftBound != null)
		{
			// If the view's left edge passes the marker, the camera centre moves to the marker x
			// plus half the view width. For example, a marker at 0 with extents.x 4 puts the
			// centre at 4 and the left edge exactly on the marker.
			if (CameraTools.OrthographicBounds(Camera.main).min.x < _leftBound.position.x)
			{
				Camera.main.transform.X(_leftBound.position.x + CameraTools.OrthographicBounds(Camera.main).extents.x);
			}
		}
		
		if (_rightBound != null)
		{
			if (CameraTools.OrthographicBounds(Camera.main).max.x > _rightBound.position.x)
			{
				Camera.main.transform.X(_rightBound.position.x - CameraTools.OrthographicBounds(Camera.main).extents.x);
			}
		}
		
		// Vertical bounds are applied after horizontal ones, with bottom last. If the view is
		// taller than the gap between the top and bottom markers, the bottom bound wins.
		if (_topBound != null)
		{
			if (CameraTools.OrthographicBounds(Camera.main).max.y > _topBound.position.y)
			{
				Camera.main.transform.Y(_topBound.position.y - CameraTools.OrthographicBounds(Camera.main).extents.y);
			}
		}
		
		if (_bottomBound != null)
		{
			if (CameraTools.OrthographicBounds(Camera.main).min.y < _bottomBound.position.y)
			{
				Camera.main.transform.Y(_bottomBound.position.y + CameraTools.OrthographicBounds(Camera.main).extents.y);
			}
		}
	}
}
