/*
 * A grid tile that shows one letter and reports pointer presses and drag-overs to its controller.
 * IsHit keeps a tile from being added twice in one attempt until the controller's reset clears it.
 * Hit gives green punch feedback, and Fail gives red falling feedback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Random = UnityEngine.Random;

public class GridNote : MonoBehaviour, IBeginDragHandler, IPointerDownHandler, IPointerEnterHandler
{
    public bool IsHit { get; set; }
    public string Note { get; set; }
    public GridGameController Controller { get; set; }
    public int Row { get; set; }
    public int Column { get; set; }

    [SerializeField] private TextMesh _textMesh;

    private SpriteRenderer _renderer;
    private Rigidbody2D _rigidbody;

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
        _rigidbody = GetComponent<Rigidbody2D>();

        if (_rigidbody)
        {
            // Zero gravity keeps the tile still until Fail turns gravity on.
            _rigidbody.gravityScale = 0;
        }

        IsHit = false;
    }

    private void Start()
    {
        IsHit = false;
        // The text uses the sprite's sorting layer, one order above it, so the letter renders over
        // the tile.
        _textMesh.GetComponent<MeshRenderer>().sortingLayerName = _renderer.sortingLayerName;
        _textMesh.GetComponent<MeshRenderer>().sortingOrder = _renderer.sortingOrder + 1;
    }

    public void SetText(string text)
    {
        _textMesh.text = text;
        // Note mirrors the displayed text; the controller compares these strings against sequences
        // and typed keys.
        Note = text;
    }

    public void ResetHitStatus()
    {
        IsHit = false;
        transform.DOComplete();
        _renderer.color = Color.white;
    }

    public Sequence FadeOut(float duration)
    {
        _renderer.DOComplete();
        _textMesh.DOComplete();
        var sequence = DOTween.Sequence();
        sequence.Append(_renderer.DOFade(0, duration));
        sequence.Join(_textMesh.DOFade(0, duration));
        return sequence;
    }

    public void Hit()
    {
        print("[RDN] Hit!");
        _renderer.color = Color.green;

        // Punch animation
        transform.DOComplete();
        // The punch is 1.2 times the current scale, after completing any prior punch so sizes
        // don't compound.
        transform.DOPunchScale(1.2f * transform.localScale, 0.6f, 10);
    }

    public void Fail()
    {
        // Turn red
        _renderer.color = Color.red;

        if (_rigidbody)
        {
            _rigidbody.simulated = true;
            _rigidbody.gravityScale = 1;
            // The x part is always between -5 and -1 before normalising, so the tile is flung
            // leftwards with an impulse of magnitude 6.
            _rigidbody.AddForce(new Vector2(Random.Range(-5f, -1f), Random.Range(-5f, 5f)).normalized*6, ForceMode2D.Impulse);
        }

        FadeOut(0.6f);

        // Physics is switched off again 4 seconds later, leaving the tile wherever it fell.
        TweenUtilities.RunAfterDelay(() =>
        {
            if (_rigidbody)
            {
                _rigidbody.simulated = false;
            }
        }, 4f);
    }

    #region IPointerXXHandler impl

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press starts a drag attempt; later tiles join only through OnPointerEnter while
        // IsHoldingMouse stays true.
        if (Controller && !IsHit)
        {
            print("[GN] Beginning click on " + Note);
            Controller.IsHoldingMouse = true;
            AddNoteToSequence();
        }
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Controller && !IsHit && Controller.IsHoldingMouse)
        {
            print("[GN] Adding to sequence with " + Note);
            AddNoteToSequence();
        }
    }

    private void AddNoteToSequence()
    {
        // Set before calling the controller, because a rejection resets every tile's IsHit to
        // false and must not be overwritten afterwards.
        IsHit = true;
        var good = Controller.AddToSequence(Row, Column, Note);
        if (good)
        {
            Hit();
        }
    }

    #endregion
}
