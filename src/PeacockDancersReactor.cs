/*
 * Makes a group of child peacock sprites jump into view when the player lands an excellent note,
 * and makes them dance while hits continue. It subscribes to KaraokeComboCounter events if one
 * exists in the scene. An excellent hit brings them up, every fourth hit while they are up changes
 * their dance, and a miss, a reset or five seconds without another excellent hit sends them back
 * down. Each show or hide builds a new DOTween sequence after finishing the previous one, so the
 * peacocks are never moved by two sequences at once.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PeacockDancersReactor : MonoBehaviour
{
    [SerializeField] private string _childName = "UnclePea";
    [SerializeField] private Transform _jumpTopPoint;
    [SerializeField] private Transform _jumpEndPoint;
    [SerializeField] private Transform _hidePoint;

    /// <summary>
    /// Filled in Awake with the direct children whose names contain _childName.
    /// </summary>
    private List<GameObject> _peacocks;

    private bool _activated;
    private int _noteCount;
    private Sequence _peacockSequence;

    /// <summary>
    /// Counts seconds since the last excellent hit while the peacocks are up; Update hides them
    /// once it reaches DeactivateCooldownTime.
    /// </summary>
    private float _deactivationTimer;
    private const int NoteDanceChangeInterval = 4;
    private const float DeactivateCooldownTime = 5;

    private void Awake()
    {
        _peacocks = new List<GameObject>();
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name.Contains(_childName))
                _peacocks.Add(transform.GetChild(i).gameObject);
        }

        // Peacocks start on the background layer at order -13.
        SetPeacocksSortingLayer(-13, SortingLayers.Background);
    }

    private void Start()
    {
        KaraokeComboCounter kcc = FindObjectOfType<KaraokeComboCounter>();
        // Without a combo counter no events are wired, and the peacocks never leave their starting
        // position.
        if(kcc)
        {
            kcc.OnHitNote += OnHitNote;
            kcc.OnMissedNote += OnMissedNote;
            kcc.OnReset += OnReset;
        }
    }

    private void Update()
    {
        if (_activated)
        {
            _deactivationTimer += Time.deltaTime;

            // A hit at 3 s after activation resets the timer, so the peacocks hide 5 s after that
            // hit, at 8 s, unless another excellent hit comes first.
            if (_deactivationTimer >= DeactivateCooldownTime)
                DeactivatePeacocks();
        }
    }

    private void SetPeacocksSortingLayer(int sortingOrder, string sortingLayer)
    {
        foreach(GameObject peacock in _peacocks)
        {
            SetSinglePeacockSortingLayer(peacock, sortingOrder, sortingLayer);
        }
    }

    private void SetSinglePeacockSortingLayer(GameObject peacock, int sortingOrder, string sortingLayer)
    {
        SpriteRenderer spriteRenderer = peacock.GetComponent<SpriteRenderer>();
        // Each peacock needs a SpriteRenderer on itself and a SortingGroup on its first child,
        // since both are given the same layer and order.
        UnityEngine.Rendering.SortingGroup sortingGroup = peacock.transform.GetChild(0).GetComponent<UnityEngine.Rendering.SortingGroup>();

        spriteRenderer.sortingOrder = sortingOrder;
        spriteRenderer.sortingLayerName = sortingLayer;

        sortingGroup.sortingLayerName = sortingLayer;
        sortingGroup.sortingOrder = sortingOrder;
    }

    private void ActivatePeacocks()
    {
        // A second excellent hit while the peacocks are up only restarts the cooldown; it does not
        // replay the jump.
        if (_activated)
        {
            _deactivationTimer = 0;
            return;
        }

        // Finishing any running tween first puts each peacock at its final position, which the new
        // destination is computed from.
        if(_peacockSequence != null && !_peacockSequence.IsComplete())
            _peacockSequence.Complete(true);

        _activated = true;
        _deactivationTimer = 0;

        _peacockSequence = DOTween.Sequence();
        //for each peacock
        foreach (GameObject peacock in _peacocks)
        {
            Vector3 destination = peacock.transform.position;
            // Only the height changes: each peacock keeps its x and lands at the jump end point's
            // y.
            destination.y = _jumpEndPoint.position.y;

            // Joined tweens all start at time zero, so every peacock jumps together, with power 3,
            // one bounce and 0.7 s.
            _peacockSequence.Join(
                peacock.transform.DOJump(destination, 3, 1, 0.7f)
            );
        }

        _peacockSequence.InsertCallback(0.4f, () =>
        {
        });
    }

    private void DeactivatePeacocks()
    {
        if (_peacockSequence != null && !_peacockSequence.IsComplete())
            _peacockSequence.Complete(true);

        // The note count is reset so that after the next activation the dance changes after four
        // more hits.
        _noteCount = 0;
        _activated = false;
        _deactivationTimer = 0;

        _peacockSequence = DOTween.Sequence();
        //for each peacock
        foreach (GameObject peacock in _peacocks)
        {
            Vector3 destination = peacock.transform.position;
            destination.y = _hidePoint.position.y;

            _peacockSequence.Join(
                peacock.transform.DOJump(destination, 5, 1, 0.7f)
            );
        }

        // At 0.3 s into the hide jump the peacocks go back to the background layer.
        _peacockSequence.InsertCallback(0.3f, () =>
        {
            SetPeacocksSortingLayer(-13, SortingLayers.Background);
        });
    }

    private void ChangeDance()
    {
        // One id is picked from the first peacock's clip count and given to all of them, so they
        // dance in sync; Random.Range with ints leaves out the top value, so 4 clips give 0 to 3.
        int danceId = -1;

        foreach(GameObject peacock in _peacocks)
        {
            Animator a = peacock.GetComponent<Animator>();
            int clipCount = a.runtimeAnimatorController.animationClips.Length;
            if(danceId < 0)
            {
                danceId = Random.Range(0, clipCount);
            }

            a.SetInteger("DanceId", danceId);
            // DanceId goes back to -1 a frame later, so each change is a one-frame trigger for the
            // animator.
            TweenUtilities.RunAfterFrame(() => {
                a.SetInteger("DanceId", -1);
            });
        }
    }

    private void OnReset()
    {
        if (_peacockSequence != null && !_peacockSequence.IsComplete())
            _peacockSequence.Complete(true);

        DeactivatePeacocks();
    }

    private void OnHitNote(int noteId, int absoluteNoteId, KaraokeComboCounter.Grade oldGrade, KaraokeComboCounter.Grade newGrade, DisplayBase.Closeness closeness, Vector3 notePosition)
    {
        // The peacocks appear only when both the new grade and the closeness are Excellent.
        if (newGrade == KaraokeComboCounter.Grade.Excellent && closeness == DisplayBase.Closeness.Excellent)
            ActivatePeacocks();

        // The hit that brings the peacocks up is counted too, so it plus three more hits gives the
        // first dance change.
        if (_activated)
        {
            _noteCount++;

            if(_noteCount >= NoteDanceChangeInterval)
            {
                _noteCount = 0;

                ChangeDance();
            }
        }
    }

    private void OnMissedNote(int noteId, int absoluteNoteId, KaraokeComboCounter.Grade oldGrade, KaraokeComboCounter.Grade newGrade, DisplayBase.Closeness closeness, Vector3 notePosition)
    {
        // Any miss while the peacocks are up hides them at once.
        if (_activated)
        {
            DeactivatePeacocks();
        }
    }
}
