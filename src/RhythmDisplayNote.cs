/*
 * A note sprite with a text label that reacts to being hit or missed. Awake caches the sprite
 * renderer and optional rigidbody and zeroes gravity so the note stays in place. Hit turns the
 * note green, fades it and scales it up. Fail turns it red, throws it with physics, fades it and
 * turns physics off after four seconds.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class RhythmDisplayNote : MonoBehaviour
{
    public bool IsHit { get; set; }
    public string Note { get; set; }

    [SerializeField]
    private TextMesh _textMesh;
    private SpriteRenderer _renderer;
    private Rigidbody2D _rigidbody;

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _rigidbody = GetComponent<Rigidbody2D>();
        if (_rigidbody)
        {
            _rigidbody.gravityScale = 0;
        }
        IsHit = false;
    }

    private void Start()
    {
        IsHit = false;
        // The label copies the sprite's sorting layer and sits one order above it, so the text
        // draws on top of the note.
        _textMesh.GetComponent<MeshRenderer>().sortingLayerName = _renderer.sortingLayerName;
        _textMesh.GetComponent<MeshRenderer>().sortingOrder = _renderer.sortingOrder + 1;
    }

    public void SetText(string text)
    {
        _textMesh.text = text;
        Note = text;
    }

    public Sequence FadeOut(float duration)
    {
        // Completing running tweens on both targets first jumps them to their end state, so an
        // earlier fade can't fight this one.
        DOTween.Complete(_renderer);
        DOTween.Complete(_textMesh);

        var seq = DOTween.Sequence();
        seq.Append(_renderer.DOFade(0, duration));
        seq.Join(_textMesh.DOFade(0, duration));

        return seq;
    }

    public void Hit()
    {
        // Later calls return early, so the effects run only once.
        if (IsHit)
        {
            return;
        }
        print("[RDN] Hit!");
        IsHit = true;
        _renderer.color = Color.green;
        FadeOut(0.4f);
        transform.DOScale(5.5f * transform.localScale, 0.6f);
    }

    public void Fail()
    {
        _renderer.color = Color.red;
        if (_rigidbody)
        {
            _rigidbody.simulated = true;
            _rigidbody.gravityScale = 1;
            // The x component is drawn from -5 to -1, so the push always goes left; after
            // normalizing, the impulse has magnitude 6.
            _rigidbody.AddForce(new Vector2(UnityEngine.Random.Range(-5f, -1f), UnityEngine.Random.Range(-5f, 5f)).normalized * 6, ForceMode2D.Impulse);
        }
        FadeOut(0.6f);
        TweenUtilities.RunAfterDelay(delegate()
        {
            if (_rigidbody)
            {
                // Turning simulation off after four seconds stops the note from falling any
                // further.
                _rigidbody.simulated = false;
            }
        }, 4f);
    }
}
