/*
 * Tallies a karaoke round's hit categories and timing offsets, and shows them on a
 * KaraokeScoreCanvas. AddNoteToBucket puts each offset within half of MaximumNoteDuration either
 * side into one of 21 histogram buckets and appends it to an ordered list. AddMissedNote appends a
 * marker to that list instead. UpdateUI shows the canvas with the counters, a penalised percentage
 * and the histogram. Reset zeroes everything and hides the canvas, so _scoreCanvas must be
 * assigned before Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class KaraokeScorer : MonoBehaviour
{
    [SerializeField]
    private KaraokeScoreCanvas _scoreCanvas;

    private float _bucketSize;
    private const int _noteTimeBucketCount = 21;
    /// <summary>
    /// Stands for a missed note in the timing list.
    /// </summary>
    private const float _missedNoteTime = -1000;
    public int MissedHits
    {
        get
        {
            return _missedHits;
        }
        set
        {
            _missedHits = value;
        }
    }

    public int CorrectHits
    {
        get
        {
            return _correctHits;
        }
        set
        {
            _correctHits = value;
        }
    }

    public int WrongHits
    {
        get
        {
            return _wrongHits;
        }
        set
        {
            _wrongHits = value;
        }
    }

    public int GoodHits
    {
        get
        {
            return _goodHits;
        }
        set
        {
            _goodHits = value;
        }
    }

    public int GreatHits
    {
        get
        {
            return _greatHits;
        }
        set
        {
            _greatHits = value;
        }
    }

    public int ExcellentHits
    {
        get
        {
            return _excellentHits;
        }
        set
        {
            _excellentHits = value;
        }
    }

    public KaraokeScoreCanvas ScoreCanvas
    {
        get
        {
            return _scoreCanvas;
        }
        set
        {
            _scoreCanvas = value;
        }
    }

    private int _missedHits, _correctHits, _excellentHits, _goodHits, _greatHits, _wrongHits;
    private float[] _noteTimeBuckets;
    private List<float> _timeDifferenceOverTime;

    void Start()
    {
        Reset();
        InitBuckets();
    }

    private void InitBuckets()
    {
        _bucketSize = KaraokeReader.MaximumNoteDuration / _noteTimeBucketCount;
        _noteTimeBuckets = new float[_noteTimeBucketCount];
        for (var i = 0; i < _noteTimeBucketCount; i++)
        {
            _noteTimeBuckets[i] = 0f;
        }
        _timeDifferenceOverTime = new List<float>();
    }

    public void AddNoteToBucket(float noteTimeDifference, int noteGlobalIndex)
    {
        // Offsets beyond ±0.16 s are dropped entirely, reaching neither the histogram nor the
        // average.
        if (_noteTimeBuckets == null || noteTimeDifference > KaraokeReader.MaximumNoteDuration / 2f ||
            noteTimeDifference < -KaraokeReader.MaximumNoteDuration / 2f)
        {
            return;
        }

        // Shifts the offset into 0..0.32 and scales it to 0..21. An offset of 0 gives 10.5, which
        // is bucket 10, the middle; -0.16 gives bucket 0; +0.16 gives exactly 21, which the clamp
        // folds into bucket 20.
        var bucketIndex = Mathf.FloorToInt((noteTimeDifference + KaraokeReader.MaximumNoteDuration / 2f) / KaraokeReader.MaximumNoteDuration * _noteTimeBucketCount);
        if (bucketIndex < 0 || bucketIndex > _noteTimeBucketCount)
        {
            return;
        }

        bucketIndex = Mathf.Clamp(bucketIndex, 0, _noteTimeBucketCount - 1);
        _noteTimeBuckets[bucketIndex]++;
        if (_timeDifferenceOverTime != null)
        {
            _timeDifferenceOverTime.Add(noteTimeDifference);
        }
    }

    public void AddMissedNote()
    {
        if (_timeDifferenceOverTime == null)
        {
            return;
        }
        // Misses add -1000 to the timing list; GetAverageResponseTime leaves them out.
        _timeDifferenceOverTime.Add(_missedNoteTime);
    }

    public void UpdateUI()
    {
        if (_scoreCanvas)
        {
            _scoreCanvas.Show();
            _scoreCanvas.UpdateValue(KaraokeScoreCanvas.ScoreCanvasValues.Correct, _correctHits);
            _scoreCanvas.UpdateValue(KaraokeScoreCanvas.ScoreCanvasValues.Wrong, _wrongHits);
            _scoreCanvas.UpdateValue(KaraokeScoreCanvas.ScoreCanvasValues.Excellent, _excellentHits);
            _scoreCanvas.UpdateValue(KaraokeScoreCanvas.ScoreCanvasValues.Missed, _missedHits);
            _scoreCanvas.UpdateValue(KaraokeScoreCanvas.ScoreCanvasValues.Good, _goodHits);
            _scoreCanvas.UpdateValue(KaraokeScoreCanvas.ScoreCanvasValues.Great, _greatHits);
            // A wrong hit costs half a correct one, and the total is correct plus missed: 8
            // correct, 2 wrong and 2 missed give 7 / 10 = 70%.
            _scoreCanvas.UpdatePercent(_correctHits - 0.5f * _wrongHits, _correctHits + _missedHits);

            // Update bar chart
            var xData = new float[_noteTimeBucketCount];
            for (var i = 0; i < _noteTimeBucketCount; i++)
            {
                // Integer division makes 21 / 2 equal 10, so the labels run from -10 to 10 with 0
                // under the middle bucket.
                xData[i] = i - _noteTimeBucketCount / 2;
            }
            if (CorrectHits > 0)
            {
                _scoreCanvas.UpdateNoteClosenessBarChart(_noteTimeBuckets, xData);
            }
        }
    }

    /// <summary>
    /// Averages only real offsets, skipping miss markers, so [0.02, -1000, -0.04] gives -0.01. It
    /// returns 0 when nothing was recorded or every entry was a miss.
    /// </summary>
    public float GetAverageResponseTime()
    {
        if (_timeDifferenceOverTime == null || _timeDifferenceOverTime.Count <= 0)
        {
            return 0f;
        }

        var sum = 0f;
        var count = 0;
        for (var i = 0; i < _timeDifferenceOverTime.Count; i++)
        {
            if (_timeDifferenceOverTime[i] == _missedNoteTime)
            {
                continue;
            }
            sum += _timeDifferenceOverTime[i];
            count++;
        }

        return count > 0 ? sum / count : 0f;
    }

    public void HideUI()
    {
        _scoreCanvas.Hide();
    }

    public void Reset()
    {
        _missedHits = _correctHits = _excellentHits = _goodHits = _greatHits = _wrongHits = 0;
        // Replaces the histogram and offset list, discarding all earlier timings.
        InitBuckets();

        _scoreCanvas.Hide();
    }
}
