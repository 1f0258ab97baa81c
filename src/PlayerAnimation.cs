/*
 * Drives the player's Animator and dust effects from the Rigidbody2D velocity and from the jump
 * and land events of the PlayerMovement on the same object, which Awake subscribes to. Each frame,
 * Update flips the sprite by horizontal direction. When the facing changes, it starts a turn
 * animation with side dust. It then feeds speed, vertical velocity, gliding, water and jumping
 * state to the Animator. Jump and land both use CheckSideHit, two short downward linecasts from
 * the collider's bottom corners, to choose between a centred dust burst and a puff at one edge.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PlayerAnimation : MonoBehaviour {
	[SerializeField] private Rigidbody2D _rigidbody2D;
	[SerializeField] private SpriteRenderer _playerSprite;
	[SerializeField] private Animator _animator;
	private float _averageHorVel;

	private PlayerMovement _playerMovement;
	private Collider2D _collider;
	public Action OnExitAnimationComplete;
	private bool _landingEnabled;

	public SpriteRenderer PlayerSprite
	{
		get { return _playerSprite; }
	}

	private void Awake()
	{
		_playerMovement = GetComponent<PlayerMovement>();
		_collider = GetComponent<Collider2D>();

		_playerMovement.OnJumpCallback += OnJump;
		_playerMovement.OnLandCallback += OnLand;
	}

	// Use this for initialization
	private void Start () {
	}

	public void PlayExitAnimation()
	{
		_animator.SetBool("WalkingOut", true);
	}

	public void StopExitAnimation()
	{
		// This flips the first SpriteRenderer found in children, which need not be _playerSprite.
		// Only after the flag is cleared is OnExitAnimationComplete raised, and only if a listener
		// is attached.
		GetComponentInChildren<SpriteRenderer>().flipX = true;
		_animator.SetBool("WalkingOut", false);
		if (OnExitAnimationComplete != null)
		{
			OnExitAnimationComplete();
		}
	}

	public void Sing()
	{
		_animator.SetBool("Sing", true);

		// Sing is held true for just one frame, so the Animator sees a one-frame pulse rather than
		// a held state.
		TweenUtilities.RunAfterFrame(delegate()
		{
			_animator.SetBool("Sing", false);
		});
	}

	private float _lpAlpha = 0.8f;

	public void OnJump()
	{
		_animator.SetBool("IsJumping", true);

		// This blocks OnLand, and the IsJumping sync in Update, for 0.05 seconds. A landing
		// reported right after takeoff, while the feet still touch ground, then plays no landing
		// dust and does not clear the jump animation.
		_landingEnabled = false;
		TweenUtilities.RunAfterDelay(delegate()
		{
			_landingEnabled = true;
		}, 0.05f);

		bool isLeftHit;
		bool isRightHit;

		CheckSideHit(out isLeftHit, out isRightHit);

		// Both corners on ground spawns a smaller (0.7 scale) dust at the transform with the Down
		// trigger. With only one corner grounded, the puff goes to that edge instead.
		if (isLeftHit && isRightHit)
		{
			GameObject effect = EffectPool.Instance.Spawn(EffectPool.EffectType.Dust, transform.position, Quaternion.identity, 0.7f);
			effect.GetComponent<Animator>().SetTrigger("Down");
		}
		else if (isLeftHit)
		{
			// The edge puff sits at the collider's side, 18% of its half-height above centre. For
			// example, bounds centred at y=0 with extents.y=0.5 put it at y=0.09.
			Vector3 pos = new Vector3(_collider.bounds.min.x,
				_collider.bounds.center.y + 0.18f * _collider.bounds.extents.y, 0f);
			SpawnDustSide(true, pos);
		}
		else if (isRightHit)
		{
			Vector3 pos = new Vector3(_collider.bounds.max.x,
				_collider.bounds.center.y + 0.18f * _collider.bounds.extents.y, 0f);
			SpawnDustSide(false, pos);
		}
	}


	public void CheckSideHit(out bool isLeftHit, out bool isRightHit)
	{
		Vector3 contactStart = _collider.bounds.min;
		Vector3 contactEnd = _collider.bounds.min + new Vector3(_collider.bounds.size.x, 0f);
		
		// Rays run down from both bottom corners for a quarter of the collider height, e.g. 0.25
		// units for a 1-unit-tall collider, and count any Ground-layer hit.
		Vector3 lineVector = new Vector3(0f, -_collider.bounds.size.y * 0.25f);

		RaycastHit2D leftHit = Physics2D.Linecast(contactStart, contactStart + lineVector, 
			LayerMask.GetMask(Layers.Ground));
		
		RaycastHit2D rightHit = Physics2D.Linecast(contactEnd, contactEnd + lineVector, 
			LayerMask.GetMask(Layers.Ground));

		// A RaycastHit2D converts to true only when the linecast hit a collider.
		isLeftHit = leftHit;

		isRightHit = rightHit;

	}

	public void OnLand(Vector2 velocity, string groundTag, bool inWater)
	{
		if (!_landingEnabled)
		{
			return;
		}

		bool isLeftHit;
		bool isRightHit;

		CheckSideHit(out isLeftHit, out isRightHit);

		if (isLeftHit && isRightHit)
		{
			// A landing on both corners places full-scale dust at the collider centre, raised by
			// 18% of its half-height, with the Land trigger.
			GameObject effect = EffectPool.Instance.Spawn(EffectPool.EffectType.Dust, _collider.bounds.center + 
			                                                                          new Vector3(0f, 0.18f * _collider.bounds.extents.y,
				0f), Quaternion.identity, 1f);
			effect.GetComponent<Animator>().SetTrigger("Land");
		}
		else if (isLeftHit)
		{
			Vector3 pos = new Vector3(_collider.bounds.min.x,
				_collider.bounds.center.y + 0.18f * _collider.bounds.extents.y, 0f);
			SpawnDustSide(true, pos);
		}
		else if (isRightHit)
		{
			Vector3 pos = new Vector3(_collider.bounds.max.x,
				_collider.bounds.center.y + 0.18f * _collider.bounds.extents.y, 0f);
			SpawnDustSide(false, pos);
		}
	}

	private void SpawnDustSide(bool isLeftSide, Vector3? positionOverride = null)
	{
		// While airborne nothing spawns, so side puffs from OnJump and OnLand appear only if
		// IsGrounded is still true, or already true, at that moment.
		if (!_playerMovement.IsGrounded)
		{
			return;
		}
		
		// Without an override, the puff uses the same centred point as the two-corner landing
		// burst.
		Vector3 position = !positionOverride.HasValue
			? _collider.bounds.center + new Vector3(0f, 0.18f * _collider.bounds.extents.y,
				0f) : positionOverride.Value;

		GameObject effect = EffectPool.Instance.Spawn(EffectPool.EffectType.Dust, position,
			Quaternion.identity, 1f);
		effect.GetComponent<Animator>().SetTrigger("Left");
		// Right-side puffs are mirrored horizontally; left-side puffs keep the sprite's unflipped
		// orientation.
		effect.GetComponent<SpriteRenderer>().flipX = !isLeftSide;
	}

	public void SetIsTurning()
	{
		_animator.SetBool("IsTurning", true);
	}

	public void SetNotTurning()
	{
		_animator.SetBool("IsTurning", false);
	}

	// Update is called once per frame
	private void Update () {
		// Here flipX true means moving right. A zero x velocity keeps the previous facing, so
		// standing still never triggers a turn.
		bool prevFlip = _playerSprite.flipX;
		if (_rigidbody2D.velocity.x > 0f)
		{
			_playerSprite.flipX = true;
		}
		else if (_rigidbody2D.velocity.x < 0f)
		{
			_playerSprite.flipX = false;
		}

		bool startedTurning = false;
		
		// A flipX change this frame means the facing reversed, so the matching turn trigger fires
		// once. On frames with no change both triggers are reset, so a stale turn cannot play
		// later.
		if (!prevFlip && _playerSprite.flipX)
		{
			_animator.SetTrigger("TurnLeftToRight");
			_animator.SetBool("IsTurning", true);

			SpawnDustSide(true);

			startedTurning = true;
		}
		else if(prevFlip && !_playerSprite.flipX)
		{
			_animator.SetTrigger("TurnRightToLeft");
			_animator.SetBool("IsTurning", true);
			
			SpawnDustSide(false);

			startedTurning = true;
		}
		else
		{
			_animator.ResetTrigger("TurnRightToLeft");
			_animator.ResetTrigger("TurnLeftToRight");
		}

		if (!_animator)
		{
			return;
		}

		// On the frame a turn starts, HorizontalSpeed is left at its previous value while the turn
		// transition is evaluated.
		if (!startedTurning)
		{
			_animator.SetFloat("HorizontalSpeed", Mathf.Abs(_rigidbody2D.velocity.x));
		}
		
		_animator.SetFloat("VerticalVelocity", _rigidbody2D.velocity.y);
		_animator.SetBool("IsGliding", _playerMovement.ActuallyGliding);
		_animator.SetBool("InWater", _playerMovement.InWater);
		// During the 0.05 second window after OnJump, the Animator keeps the true value OnJump set
		// rather than taking PlayerMovement.IsJumping.
		_animator.SetBool("IsJumping", _landingEnabled ? _playerMovement.IsJumping : _animator.GetBool("IsJumping"));


	}
}
