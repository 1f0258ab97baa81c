/*
 * Picks a random dance each time the karaoke controller reports a permanent sequence change. It
 * sets the Animator's DanceId integer, then sets it back to -1 in a callback run after a frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DanceDetector : MonoBehaviour
{
    [SerializeField] private KaraokeController _kController;
    [SerializeField] private Animator _animator;

    private void Start()
    {
       _kController.PermanentSequenceChanged += ChangeDanceMove;
    }

    private void ChangeDanceMove(KaraokeReader.KaraokeSequence prevSequence, KaraokeReader.KaraokeSequence newSequence)
    {
        var numClips = _animator.runtimeAnimatorController.animationClips.Length;
        // Range with int arguments excludes the upper bound, so with 5 clips the id is 0 to 4.
        _animator.SetInteger("DanceId", UnityEngine.Random.Range(0, numClips));

        TweenUtilities.RunAfterFrame(() =>
        {
            _animator.SetInteger("DanceId", -1);
        });
    }

    private void Update()
    {
    }
}
