/*
 * A single note's visual, made of a sprite, a text label, a countdown circle and a Rigidbody2D.
 * Awake records the original sprite, scale and colour. Reset restores these, together with
 * OriginalPosition, which the layout classes set after placing the note. FadeIn, FadeOut and Hide
 * control visibility and keep IsShown in step. Hit and Fail play the result animations through
 * DOTween, and Hit ignores repeat calls.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class RandotDisplayNote : MonoBehaviour {
	[SerializeField] private TextMeshPro 	_textMesh;
	[SerializeField] private SpriteRenderer _countdownCircle;
	[SerializeField] private Sprite 		_successSprite;

	private SpriteRenderer _renderer;
	private Sprite _originalSprite;
	private Rigidbody2D _rigidbody;

	private Vector3 _originalScale;
	private Vector3 _originalPosition;
	private Color _originalColour;

	public bool IsShown { get; set; }
	public bool IsHit { get; set; }

	public Vector3 OriginalPosition {
		get { return _originalPosition; }
		set { _originalPosition = value; }
	}

	private void Awake() {
		_renderer = GetComponent<SpriteRenderer>();
		_originalSprite = _renderer.sprite;
		_rigidbody = GetComponent<Rigidbody2D>();
		IsShown = false;
		IsHit = false;

		_originalScale = transform.localScale;
		_originalColour = _renderer.color;
	}

	private void Start() {
		if (_rigidbody) {
			_rigidbody.AddForce(Random.insideUnitCircle.normalized * 0.2f, ForceMode2D.Impulse);
		}

		// The label goes in the sprite's sorting layer, one order above it, so the text draws in
		// front.
		_textMesh.GetComponent<MeshRenderer>().sortingLayerName = _renderer.sortingLayerName;
		_textMesh.GetComponent<MeshRenderer>().sortingOrder = _renderer.sortingOrder + 1;
	}

	public void SetText(string text) {
		_textMesh.text = text;
	}

	/// <summary>
	/// progress runs from 0 to 1. The alpha is set only in the first 20% (it fades in) and the last
	/// 10% (it fades out); for example, both 0.1 and 0.95 give an alpha of 0.5. The scale shrinks
	/// linearly, so 0.5 gives 0.39.
	/// </summary>
	public void SetCountdown(float progress) {
		if (progress <= 0.2f) {
			_countdownCircle.SetAlpha(Mathf.Lerp(1.0f, 0.0f, (0.2f - progress) / 0.2f));
		}
		else if (progress >= 0.9f) {
			_countdownCircle.SetAlpha(Mathf.Lerp(1.0f, 0.0f, (progress - 0.9f) / 0.1f));
		}

		_countdownCircle.transform.localScale = Vector3.Lerp(new Vector3(0.56f, 0.56f, 0.56f),
														     new Vector3(0.22f, 0.22f, 0.22f),
														     progress);
	}

	public void Reset() {
		IsHit = false;
		IsShown = false;

		// Passing true completes the running tweens before killing them, so they cannot overwrite
		// the values restored below.
		transform.DOKill(true);
		_renderer.DOKill(true);
		_textMesh.DOKill(true);
		_rigidbody.simulated = false;

		_renderer.color = _originalColour;

		transform.position = _originalPosition;
		transform.localScale = _originalScale;

		if (_originalSprite) {
			_renderer.sprite = _originalSprite;
		}

		// The note is left fully transparent after its colour is restored.
		_renderer.SetAlpha(0.0f);
		_textMesh.SetAlpha(0.0f);
	}

	public Sequence FadeOut(float duration) {
		// Finishes any running renderer and text tweens so the fade starts from their final
		// values.
		_renderer.DOComplete();
		_textMesh.DOComplete();

		Sequence sequence = DOTween.Sequence();

		sequence.Append(
			_renderer.DOFade(0.0f, duration)
		);
		sequence.Join(
			_countdownCircle.DOFade(0.0f, duration)
		);
		sequence.Join(
			_textMesh.DOFade(0.0f, duration)
		);

		// IsShown is cleared as soon as the fade starts, not when it ends.
		IsShown = false;

		return sequence;
	}

	public void Hide() {
		_renderer.SetAlpha(0.0f);
		_countdownCircle.SetAlpha(0.0f);
		_textMesh.SetAlpha(0.0f);
		IsShown = false;
	}

	public Sequence FadeIn(float duration) {
		Sequence sequence = DOTween.Sequence();

		// The note pops in from zero scale to its original scale with an elastic ease.
		transform.localScale = Vector3.zero;

		_renderer.SetAlpha(1.0f);
		_countdownCircle.SetAlpha(1.0f);
		_textMesh.SetAlpha(1.0f);

		sequence.Append(
			transform.DOScale(_originalScale, duration).SetEase(Ease.OutElastic)
		);

		IsShown = true;
		return sequence;
	}

	public void Hit(DisplayBase.Closeness grade) {
		if (IsHit) {
			return;
		}

		print("[RDN] Hit!");

		IsHit = true;
		_renderer.sprite = _successSprite;
		// The 0.6 s delay matches the scale-up below, so the fade begins when the growth ends.
		FadeOut(0.4f).SetDelay(0.6f);
		_rigidbody.simulated = false;

		// Any grade other than the three below keeps the default of 12.
		float scale = 12.0f;

		if (grade == DisplayBase.Closeness.Excellent) {
			scale = 12.0f;
		}
		else if (grade == DisplayBase.Closeness.Great) {
			scale = 10.0f;
		}
		else if (grade == DisplayBase.Closeness.Good) {
			scale = 5.0f;
		}

		// The scale multiplies the current scale rather than the original one.
		transform.DOScale(scale * transform.localScale, 0.6f);

		if (grade == DisplayBase.Closeness.Excellent) {
			EffectPool.Instance.Spawn(EffectPool.EffectType.NoteExcellentEffect,
				transform.position, Quaternion.identity, 1.5f);
		}

		if (grade == DisplayBase.Closeness.Great) {
			EffectPool.Instance.Spawn(EffectPool.EffectType.NoteGoodEffect,
				transform.position, Quaternion.identity, 1.5f);
		}
	}

	public void Fail() {
		_renderer.color = Color.red;

		_rigidbody.simulated = true;
		_rigidbody.gravityScale = 1.0f;
		// The impulse always has a magnitude of 6 and points left, because x is between -5 and -1,
		// so with gravity on the note falls away as it fades.
		_rigidbody.AddForce(new Vector2(Random.Range(-5f, -1f), Random.Range(-5f, 5f)).normalized * 6.0f, 
							ForceMode2D.Impulse);
		FadeOut(0.4f);
	}
}
