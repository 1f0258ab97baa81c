/*
 * Builds a scrollable list of buttons, one for each text asset in Resources/songs whose name
 * starts with "song_". Clicking a button records its song. GotoScene stores the chosen song's
 * path, the path of its matching prompt file, and a came-from-menu flag in PlayerPrefs, then loads
 * the given scene.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public class PrototypeSelectorCanvas : MonoBehaviour
{
    [SerializeField] private ScrollRect _songScrollRect;
    [SerializeField] private GameObject _songButtonPrefab;

    private List<string> _songs;

    private bool _isEasy = true;
    private string _selectedSong = "song_peadance_easy.txt";

    private void Start()
    {
        LoadSongNames();
        PopulateSongButtons();
    }

    private void LoadSongNames()
    {
        TextAsset[] allSongs = Resources.LoadAll<TextAsset>("songs");
        _songs = new List<string>();

        foreach(TextAsset ta in allSongs)
        {
            if(ta.name.StartsWith("song_"))
            {
                print("[Song] " + ta.name);
                _songs.Add(ta.name);
            }
        }
    }

    private void PopulateSongButtons()
    {
        int ctr = 0;
        // The content height allows 80 units per song, so the scroll area grows with the list.
        _songScrollRect.content.sizeDelta = new Vector2(0, _songs.Count * 80);
        foreach (string song in _songs)
        {
            GameObject go = Instantiate(_songButtonPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(_songScrollRect.content, false);

            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchorMin = new Vector2(0.5f, 1);
            rt.anchorMax = new Vector2(0.5f, 1);
            // Buttons stack down from a 30-unit top margin; with a height of 80, the third button
            // (ctr 2) sits at y -190.
            rt.anchoredPosition = new Vector2(0, (-ctr * rt.rect.height) - 30);

            SongSelectButton ssb = go.GetComponent<SongSelectButton>();
            ssb.SetSongName(song);

            // The value is copied into a local variable for the click handler to capture.
            string song1 = song;
            ssb.MainButton.onClick.AddListener(() => {
                _selectedSong = song1;
            });

            // Invoking each click during setup selects each song in turn, so the last song listed
            // is selected when the list is first shown.
            ssb.MainButton.onClick.Invoke();

            ctr++;
        }
    }

    public void GotoScene(string scene)
    {
        string beatmapPath = "songs" + Path.DirectorySeparatorChar + _selectedSong;
        // The prompt path comes from replacing every "song_" in the name, so "song_peadance_easy"
        // gives "prompt_peadance_easy".
        string prebeatsPath = "songs" + Path.DirectorySeparatorChar + _selectedSong.Replace("song_", "prompt_");

        PlayerPrefs.SetString(Constants.Save_BeatMapToLoad, beatmapPath);
        PlayerPrefs.SetString(Constants.Save_PreBeatsToLoad, prebeatsPath);
        PlayerPrefs.SetInt(Constants.Save_CameFromMenu, 1);

        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
    }

    public void SetIsEasyMode(bool isEasy)
    {
        _isEasy = isEasy;
    }
}
