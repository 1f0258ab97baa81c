/*
 * Turns jump and horizontal input into Rigidbody2D motion, tracking ground contact, gliding and
 * jump state for the components that subscribe to its callbacks. Update first refreshes grounded
 * state with a box overlap under the sprite, raising OnLandCallback on the step from air to
 * ground. It then handles the jump button: it queues a jump, arms or starts gliding, or caps fall
 * speed while gliding. FixedUpdate applies the horizontal velocity and any queued jump, so a jump
 * requested in Update takes effect on the next physics step.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PlayerMovement : MonoBehaviour {
	[SerializeField] private Vector3 _horizontalSpeed = new Vector3(1f, 0f, 0f);
	[SerializeField] private float _jumpForce = 4f;
	[SerializeField] private float _glideYVelocity = -0.2f;
	
	[SerializeField] private bool _canGlide = true;
	[SerializeField] private bool _canMove = true;

	[SerializeField] private Rigidbody2D _rigidBody;
	
	/// <summary>
	/// This is the minimum number of seconds between jumps, measured from _lastJumpTime, which is
	/// set when the jump is applied in FixedUpdate.
	/// </summary>
	private const float JumpCooldown = 0.25f;
	private float _lastJumpTime = 0f;
	private float _originalGravityScale;

	private bool _isGliding;
	/// <summary>
	/// This is set when Jump is still held in the air after a jump. Gliding then starts on release,
	/// so the press that jumped cannot also glide.
	/// </summary>
	private bool _turnOnGlideOnButtonUp;

	private bool _jumpOnFixedUpdate;
	
	private SpriteRenderer _spriteReference;
	private bool _isGrounded = true;
	private bool _allowLandCheck = true;
	
	/// <summary>
	/// This is true from a jump until the armed glide starts on release. It decides whether holding
	/// Jump in the air arms gliding for release or starts it at once.
	/// </summary>
	private bool _jumpWasCalled;

	public bool CanGlide
	{
		get { return _canGlide; }
		set { _canGlide = value; }
	}

	public bool ForceGlide { get; set; }

	public bool ActuallyGliding { get; set; }

	public bool IsJumping { get; set; }

	public bool InWater { get; set; }

	public Vector2 Velocity
	{
		get { return _rigidBody.velocity; }
	}

	public bool CanMove
	{
		get { return _canMove; }
		set { _canMove = value; }
	}

	public Action OnJumpCallback;
	private String _currentGroundType;
	public MoveDelegate OnMoveCallback;
	public MoveDelegate OnLandCallback;
	
	public delegate void MoveDelegate(Vector2 velocity, String groundTag, bool inWater);

	public bool IsGrounded
	{
		get { return _isGrounded; }
	}

	public Rigidbody2D RigidBody
	{
		get { return _rigidBody; }
	}

	// Use this for initialization
	private void Start () {
		_spriteReference = GetComponentInChildren<SpriteRenderer>();

		_originalGravityScale = _rigidBody.gravityScale;
	}
	
	// Update is called once per frame
	private void Update () {
		UpdateGrounded();
		HandleNormalUpdateInput();
	}

	public void EnableMovement()
	{
		_canMove = true;
	}

	private void HandleNormalUpdateInput()
	{
		if (!CanMove || !CanvasManager.Instance.IsOtherInputAllowed())
		{
			return;
		}
		
		// ActuallyGliding is reset every frame and set again only while the held button is
		// actively gliding.
		ActuallyGliding = false;
		if (Input.GetButton("Jump"))
		{
			if (CanGlide && _isGliding)
			{

				Vector3 velocity = _rigidBody.velocity;
				// Only downward velocity is replaced: with the defaults, falling at -3 becomes
				// -0.2, while upward motion is left unchanged.
				if (velocity.y < 0f)
				{
					velocity.y = _glideYVelocity;
				}

				ActuallyGliding = true;
				_rigidBody.velocity = velocity;
			}
			else if ((_isGrounded || InWater) && (Time.time - _lastJumpTime >= JumpCooldown))
			{
				// Jumps are allowed from ground or water, at most once per JumpCooldown; the jump
				// itself waits for FixedUpdate.
				_jumpOnFixedUpdate = true;

				_jumpWasCalled = true;
			}
			else if (_jumpWasCalled && !_isGrounded && CanGlide && !_isGliding)
			{
				_turnOnGlideOnButtonUp = true;
			}
			else if (!_jumpWasCalled && !_isGrounded && CanGlide && !_isGliding)
			{
				// With no jump awaiting release, holding Jump in the air starts gliding
				// immediately.
				_isGliding = true;
			}
		}

		if (Input.GetButtonUp("Jump") && _turnOnGlideOnButtonUp)
		{
			_isGliding = true;
			_turnOnGlideOnButtonUp = false;
			_jumpWasCalled = false;
		}

		// Turn off gliding if we're on the ground
		if ((_isGrounded && _isGliding) || InWater)
		{
			// Being in water cancels gliding even in mid-air.
			_isGliding = false;
		}
	}

	private void HandleFixedUpdateInput()
	{
		if (_canMove && CanvasManager.Instance.IsOtherInputAllowed())
		{
			Vector2 velocity = _rigidBody.velocity;
			// Horizontal velocity is set from the axis rather than added to, so releasing the
			// input stops sideways motion on the next physics step.
			velocity.x = Input.GetAxis("Horizontal") * _horizontalSpeed.x;
			_rigidBody.velocity = velocity;
		
			if (OnMoveCallback != null)
			{
				// The move callback is deferred by a frame and reads the velocity at that time,
				// not the value just assigned.
				TweenUtilities.RunAfterFrame(delegate()
				{
					OnMoveCallback(_rigidBody.velocity, _currentGroundType, InWater);
				});
			}
		}

		if (_jumpOnFixedUpdate)
		{
			Vector2 velocity = _rigidBody.velocity;
			// Vertical velocity is zeroed before the impulse is added, so every jump starts at
			// _jumpForce upward whether the body was falling or rising.
			velocity.y = 0f;
			velocity += _jumpForce * Vector2.up;
			_rigidBody.velocity = velocity;
			_lastJumpTime = Time.time;

			if (OnJumpCallback != null)
			{
				OnJumpCallback();
			}

			IsJumping = true;
			_allowLandCheck = false;
			
			// Landing checks are blocked for three frames, so the ground overlap still present at
			// takeoff does not clear IsJumping or raise a landing.
			TweenUtilities.RunAfterXFrame(delegate()
			{
				_allowLandCheck = true;
			}, 3);

			_jumpOnFixedUpdate = false;
		}
	}

	void OnDrawGizmos()
	{
		Vector2 boxPos = transform.position;
		boxPos.y -= GetComponentInChildren<SpriteRenderer>().bounds.size.y * 0.5f;
		
		Vector2 boxSize = new Vector2(GetComponentInChildren<SpriteRenderer>().bounds.size.x * 0.45f, 0.1f);
		
		Gizmos.DrawCube(new Vector3(boxPos.x, boxPos.y, 1), new Vector3(boxSize.x, boxSize.y, 1f));
	}

	private void UpdateGrounded()
	{
		Vector2 contactStart = (transform.position - new Vector3(0f, 0.57f));


		Debug.DrawLine(transform.position, contactStart);



		Vector2 boxPos = transform.position;
		// The box is centred on the sprite's bottom edge and is 45% of the sprite's width and 0.1
		// tall, the same box OnDrawGizmos draws.
		boxPos.y -= _spriteReference.bounds.size.y * 0.5f;
		
		Vector2 boxSize = new Vector2(_spriteReference.bounds.size.x * 0.45f, 0.1f);
		
		
		Collider2D box = Physics2D.OverlapBox(boxPos, boxSize, 0f, LayerMask.GetMask(Layers.Ground));

		bool prevGrounded = _isGrounded;
			
		// The tag of the overlapped ground collider becomes the ground type passed to listeners;
		// with no ground, GroundTags.Air is used.
		if (box && box.gameObject.layer == LayerMask.NameToLayer(Layers.Ground))
		{
			_isGrounded = true;
			_currentGroundType = box.tag;
		}
		else
		{
			_isGrounded = false;
			_currentGroundType = GroundTags.Air;
		}

		if (_isGrounded && IsJumping && _allowLandCheck)
		{
			IsJumping = false;
		}

		// A landing is reported once per change from airborne to grounded. A landing that happens
		// during the three-frame block after a jump is never reported.
		if (!prevGrounded && _isGrounded && _allowLandCheck && OnLandCallback != null)
		{
			OnLandCallback(RigidBody.velocity, _currentGroundType, InWater);
		}
	}

	private void FixedUpdate()
	{
		if (!enabled)
		{
			return;
		}
		
		HandleFixedUpdateInput();
	}
}
