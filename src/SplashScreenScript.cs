/*
 * Offers two public actions: fade the screen to black and load the demo menu scene once the fade
 * completes, and play the assigned sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class SplashScreenScript : MonoBehaviour
{
    [SerializeField]
    public AudioSource _sfxPlayer;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void LoadMainMenu()
    {
        Fader.Instance.FadeToBlack().OnComplete(()=>SceneManager.LoadScene(Scenes.DemoMenu));
    }

    public void PlaySound()
    {
        _sfxPlayer.Play();
    }
}
