using TMPro;
using UnityEngine;

/// <summary>
/// Shows the song's lyrics one line at a time against the KaraokeController's clock: a line shows
/// while its time is within its sequence, and its syllables take _sungColour as their leader note
/// times pass.
/// </summary>
public class LyricsDisplay : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _lyricsText;

    [SerializeField]
    private Color _sungColour = Color.yellow;

    private KaraokeReader.KaraokeData _lyrics;
    private KaraokeController _kController;
    private bool _isPlaying;

    /// <summary>
    /// Takes lyrics read with isLyrics, so every sequence has Lyrics.
    /// </summary>
    public void SetSequence(KaraokeReader.KaraokeData lyrics)
    {
        _lyrics = lyrics;
        _lyricsText.text = string.Empty;
    }

    /// <summary>
    /// Call once the song has begun; the lines follow its elapsed time from then on.
    /// </summary>
    public void Play()
    {
        _kController = FindObjectOfType<KaraokeController>();
        _isPlaying = true;
    }

    void Update()
    {
        if (!_isPlaying)
        {
            return;
        }

        _lyricsText.text = GetLyricsText(_kController.ElapsedTime);
    }

    private string GetLyricsText(float elapsedTime)
    {
        // Where lines overlap, the later one is shown.
        KaraokeReader.KaraokeSequence line = null;
        foreach (KaraokeReader.KaraokeSequence sequence in _lyrics.Sequences)
        {
            if (sequence.IsTimeWithinSequence(elapsedTime))
            {
                line = sequence;
            }
        }

        if (line == null)
        {
            return string.Empty;
        }

        string sentence = line.GetSentence();
        string[] syllables = line.GetLyricSyllables();

        // Syllable i is sung once leader note i has passed; the sung syllables are found in order
        // in the sentence, so the sung part is the sentence up to the end of the last of them.
        int sungLength = 0;
        for (int i = 0; i < syllables.Length; ++i)
        {
            if (elapsedTime < line.LeaderNoteTimes[i])
            {
                break;
            }

            sungLength = sentence.IndexOf(syllables[i], sungLength, System.StringComparison.Ordinal) + syllables[i].Length;
        }

        if (sungLength == 0)
        {
            return sentence;
        }

        return "<color=#" + ColourTools.ColorToHex(_sungColour) + ">" + sentence.Substring(0, sungLength) + "</color>" + sentence.Substring(sungLength);
    }
}
