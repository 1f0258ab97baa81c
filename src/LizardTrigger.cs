/*
 * On the player's first entry into its trigger, plays a one-shot DOTween sequence. The lizard
 * crawls to the mid marker, looks left and right for two seconds, then walks to the end marker,
 * with an animator trigger set at each stage.
 */
using UnityEngine;
using DG.Tweening;

public class LizardTrigger : MonoBehaviour
{
    [SerializeField]
    private Transform _midLocation;

    [SerializeField]
    private Transform _endLocation;

    [SerializeField]
    private float _toMidTime;

    [SerializeField]
    private float _toEndTime;

    [SerializeField]
    private Animator _animator;

    private bool _triggered;

    // Start is called before the first frame update
    void Start()
    {
        // Detaches the markers so their world positions no longer follow the lizard's own
        // transform.
        _midLocation.SetParent(null);
        _endLocation.SetParent(null);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!_triggered && col.gameObject.GetComponent<PlatformerPlayer>())
        {
            _triggered = true;
            _animator.SetTrigger("Crawl");

            // Start the sequence
            Sequence movementSequence = DOTween.Sequence();

            movementSequence.Append(transform.DOMove(_midLocation.position, _toMidTime));

            movementSequence.AppendCallback(() =>
            {
                _animator.SetTrigger("LookLeftRight");
            });

            // A two-second pause for the look animation before walking resumes.
            movementSequence.AppendInterval(2.0f);

            movementSequence.AppendCallback(() =>
            {
                _animator.SetTrigger("Walk");
            });

            movementSequence.Append(transform.DOMove(_endLocation.position, _toEndTime));
        }
    }
}
