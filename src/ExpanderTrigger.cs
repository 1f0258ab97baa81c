/*
 * Hides a target by scaling it to zero at Start. It grows the target back to its original scale
 * when a player enters the trigger and shrinks it when the player leaves.
 */
using DG.Tweening;
using UnityEngine;

public class ExpanderTrigger : MonoBehaviour
{
    [SerializeField]
    private Transform _target;
    [SerializeField]
    private Ease _easeType;

    private Vector3 _origScale;
    // Use this for initialization
    void Start()
    {
        if (!_target)
        {
            return;
        }
        _origScale = _target.localScale;
        _target.localScale = Vector3.zero;
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<PlatformerPlayer>() && _target)
        {
            // Completing the running tween first means the new one starts from that tween's end
            // scale.
            _target.DOKill(true);
            _target.DOScale(_origScale, 0.7f).SetEase(_easeType);
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<PlatformerPlayer>() && _target)
        {
            _target.DOKill(true);
            _target.DOScale(0.0f, 0.4f).SetEase(Ease.OutSine);
        }
    }
}
