/*
 * A song-list button that stores a song name and shows it on its child Text. SelectSong resets
 * every SongSelectButton to white and then turns this one yellow, so only the most recently
 * selected button stays highlighted.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongSelectButton : MonoBehaviour
{
    public string SongName { get; set; }

    private Button _button;
    private Text _text;

    public Button MainButton { get { return _button; } }

    private void Awake()
    {
        _button = GetComponent<Button>();
        _text = GetComponentInChildren<Text>();
    }

    private void Start()
    {
    }

    public void DeactivateAllButtons()
    {
        // This button is included here, so Activate must run after this loop.
        foreach (SongSelectButton button in FindObjectsOfType<SongSelectButton>())
        {
            button.Deactivate();
        }
    }

    public void Deactivate()
    {
        _button.image.color = Color.white;
    }

    public void Activate()
    {
        _button.image.color = Color.yellow;
    }

    public void SelectSong()
    {
        DeactivateAllButtons();
        Activate();
    }

    public void SetSongName(string songName)
    {
        SongName = songName;
        _text.text = SongName;
    }
}
