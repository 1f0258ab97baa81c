/*
 * Drives the end-of-demo menu: on start it drops the menu items in and highlights a mode-switch
 * entry, and its public handlers restart the song, switch song battle mode, play a post-game
 * thank-you sequence, open social pages or fade to another scene. Most handlers call Hide first so
 * the menu stops taking input while fades run, and saved data decides which mode and tutorial come
 * next.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;

public class EndDemoCanvas : CanvasBase
{
    [SerializeField]
    RectTransform _postGameHolder = null;
    [SerializeField]
    GameObject _websiteButton = null;

    Canvas _canvas;
    ArrowMenu _menu;

    private void Awake()
    {
        _canvas = GetComponent<Canvas>();
    }
    // Use this for initialization
    void Start ()
    {
        _canvas.worldCamera = Camera.main;

        _menu = GetComponent<ArrowMenu>();

        if (_menu)
        {
            // The menu stays disabled during the entry animation; the delayed callback below
            // re-enables it after 1.6 s, which is past the latest item landing (0.4 s delay plus 1
            // s).
            _menu.enabled = false;

            ColourTools.SetImageAlphaRecursive(_menu.Indicator.gameObject, 0f);

            foreach (var item in _menu.MenuItems)
            {
                var dest = item.anchoredPosition;
                // Each item starts 700 units higher and bounces back to its laid-out position
                // after a random 0.1–0.4 s delay, so the items land out of step.
                item.anchoredPosition += new Vector2(0f, 700f);
                item.DOAnchorPos(dest, 1f).SetEase(Ease.OutBounce).SetDelay(UnityEngine.Random.Range(0.1f, 0.4f));
            }

            TweenUtilities.FadeAllImagesText(_menu.Indicator.gameObject, 1f, 1f).SetDelay(1f);

            // Item 1 is the mode-switch entry: its label names the other mode, e.g. "Try Challenge
            // Mode" while the saved mode is karaoke and "Try Karaoke Mode" for any other saved
            // mode.
            _menu.MenuItems[1].GetComponentInChildren<TextMeshProUGUI>().text = "Try " + (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke ? "Challenge" : "Karaoke") + " Mode";
            _menu.MenuItems[1].GetComponent<_2dxFX_BurningFX>().enabled = true;
            _menu.SetSelectedItem(1, true);
            TweenUtilities.RunAfterDelay(() => {
                _menu.SetSelectedItem(1, false);
                _menu.enabled = true;
            }, 1.6f);
        }
    }

    public override void Hide() {
        if (_menu)
            _menu.SetInteractable(false);

        TweenUtilities.FadeAllImagesText(this.gameObject, 0f, 0.5f);
    }

    public override void Show()
    {

    }

    public override void Close()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Asks whether to replay the tutorial; Yes clears the tutorial-done flag for karaoke, or the
    /// dotty flag for any other mode value, No changes nothing, and the close handler subscribed
    /// below then fades to the song battle scene.
    /// </summary>
    void OpenRepeatTutorial(string gameMode) {
        var messageBox = MessageBox.Show("Tutorial", "Play with tutorial?", new MessageBox.MessageBoxOption[]
        {
            new MessageBox.MessageBoxOption("Yes", (box) => {

                if(gameMode == SongBattleModes.Karaoke)
                {
                    // repeat karaoke tutorial
                    SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatKaraokeTutorial);
                    SaveManager.SetKaraokeTutorialDone(false);
                }
                else
                {
                    // repeat dotty tutorial
                    SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatChallengeTutorial);
                    SaveManager.SetDottyTutorialDone(false);
                }

                return true;
        }),
            new MessageBox.MessageBoxOption("No", (box) => {    // just restart
                return true;
        })
        });

        messageBox.OnClose += FadeToSongBattle;
    }

    void FadeToSongBattle()
    {
        Fader.Instance.FadeToBlack(1f).OnComplete(() =>
            {
                SceneManager.LoadScene(Scenes.SongBattle);
            });
    }

    public void RestartSong()
    {
        Hide();

        if (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke)
            SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatKaraokeMode);
        else if (SaveManager.GetSongBattleMode() == SongBattleModes.Dotty)
            SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatChallengeMode);

        OpenRepeatTutorial(SaveManager.GetSongBattleMode());
    }

    public void StartDottyMode()
    {
        Hide();
        if (_canvas.GetComponent<CanvasGroup>())
            _canvas.GetComponent<CanvasGroup>().interactable = false;

        // These events depend on the mode before it is switched below, so they must stay ahead of
        // the SetSongBattleMode call.
        if (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke && !SaveManager.GetDottyTutorialDone())
            SSAnalytics.AddCustomEvent(AnalyticsStrings.TryChallengeMode);
        else if (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke)
            SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatChallengeMode);
        else
            SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatKaraokeMode);

        // Toggles the saved mode: karaoke becomes dotty, and every other value becomes karaoke.
        SaveManager.SetSongBattleMode(SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke ? SongBattleModes.Dotty : SongBattleModes.Karaoke);

        // skip tutorial if already done
        // the following boolean logic does not work if the song battle mode is neither karaoke or challenge
        if ((SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke && SaveManager.GetKaraokeTutorialDone()) ||
            (SaveManager.GetSongBattleMode() == SongBattleModes.Dotty && SaveManager.GetDottyTutorialDone()))
        {
            // The new mode's tutorial is already done, so the player is asked whether to replay
            // it; otherwise the scene loads straight away with that flag still unset.
            OpenRepeatTutorial(SaveManager.GetSongBattleMode());
        }
        else
            FadeToSongBattle();
    }

    public void ContinueGame()
    {
        Hide();
        // The mode is reset to karaoke before the next-scene call, and ExitGame then plays the
        // thank-you sequence.
        SaveManager.SetSongBattleMode(SongBattleModes.Karaoke);
        SaveManager.TransitToNextScene(Scenes.DemoMainScene, 0);
        SSAnalytics.AddCustomEvent(AnalyticsStrings.ContinueEndOfDemo);
        ExitGame();
    }

    public void ExitGame()
    {
        // Relies on the menu found in Start; each item loses its button and raycast so nothing can
        // be pressed while it fades out over 1 s.
        foreach (var item in _menu.MenuItems)
        {
            item.GetComponent<Button>().enabled = false;
            item.GetComponent<Image>().raycastTarget = false;
            TweenUtilities.FadeAllImagesText(item.gameObject, 0f, 1f);
        }
        _menu.enabled = false;

        // Clearing the selection keeps a still-selected item from reacting to Submit during the
        // sequence.
        EventSystem.current.SetSelectedGameObject(null);

        TweenUtilities.FadeAllImagesText(_menu.Indicator.gameObject, 0f, 1f).OnComplete(() =>
        {
            _postGameHolder.gameObject.SetActive(true);
            // The holder is activated already transparent so its contents can fade in from zero.
            ColourTools.SetImageAlphaRecursive(_postGameHolder.gameObject, 0f);
            ColourTools.SetTextMeshAlphaRecursive(_postGameHolder.gameObject, 0f);

            var texts = _postGameHolder.GetComponentsInChildren<TextMeshProUGUI>();
            for (int i = 0; i < texts.Length; i++)
            {
                // Texts fade in 0.5 s apart; with three texts they start at 0, 0.5 and 1 s, and
                // the last one finishing at 2 s is what lets Submit return to the main scene.
                var textFade = texts[i].DOFade(1f, 1f).SetDelay(i * 0.5f);

                if(i == texts.Length - 1)
                {
                    textFade.OnComplete(() => _atEndOfThankMessage = true);
                }
            }

            var images = _postGameHolder.GetComponentsInChildren<Image>();
            for (int i = 0; i < images.Length; i++)
            {
                // The website button's image is skipped, so it stays at the zero alpha set above.
                if (images[i].gameObject == _websiteButton)
                    continue;

                // Images fade 0.7 s apart after a 1 s lead, e.g. index 2 starts at 2.4 s.
                images[i].DOFade(1f, 1f).SetDelay(1f + i*0.7f);
            }
        });
    }

    public void OpenTwitter(Transform tran)
    {
        // Plays an effect at the pressed element, logs the click, then opens the page after 1 s;
        // the three methods below follow the same pattern.
        EffectPool.Instance.Spawn(EffectPool.EffectType.NoteExcellentEffect, tran.position, Quaternion.identity, 1f);
        SSAnalytics.AddCustomEvent(AnalyticsStrings.ClickTwitter);
        TweenUtilities.RunAfterDelay(() =>
        {
            GeneralTools.OpenLink("https://twitter.com/examplestudio");
        }, 1f);
    }
    public void OpenFacebook(Transform tran)
    {
        EffectPool.Instance.Spawn(EffectPool.EffectType.NoteExcellentEffect, tran.position, Quaternion.identity, 1f);
        SSAnalytics.AddCustomEvent(AnalyticsStrings.ClickFacebook);
        TweenUtilities.RunAfterDelay(() =>
        {
            GeneralTools.OpenLink("https://www.facebook.com/examplestudio");
        }, 1f);
    }
    public void OpenPatreon(Transform tran)
    {
        EffectPool.Instance.Spawn(EffectPool.EffectType.NoteExcellentEffect, tran.position, Quaternion.identity, 1f);
        SSAnalytics.AddCustomEvent(AnalyticsStrings.ClickPatreon);
        TweenUtilities.RunAfterDelay(() =>
        {
            GeneralTools.OpenLink("https://www.patreon.com/examplestudio");
        }, 1f);
    }

    public void OpenZaltarelWeb(Transform tran)
    {
        EffectPool.Instance.Spawn(EffectPool.EffectType.NoteExcellentEffect, tran.position, Quaternion.identity, 1f);
        SSAnalytics.AddCustomEvent(AnalyticsStrings.ClickWebsite);
        TweenUtilities.RunAfterDelay(() =>
        {
            GeneralTools.OpenLink("http://www.examplestudio.example");
        }, 1f);
    }

    public void ReturnToMainMenu()
    {
        Hide();
        Fader.Instance.FadeToColor(new Color(1f, 1f, 1f, 1f), 1f).OnComplete(() =>
        {
            SceneManager.LoadScene(Scenes.DemoMenu);
        });
    }

    public void ReturnToJungle()
    {
        // Reached from Update after the thank-you texts; the canvas fades out in 0.5 s while the
        // screen fades to black over 1 s, then the main scene loads.
        if (_canvas.GetComponent<CanvasGroup>())
            _canvas.GetComponent<CanvasGroup>().DOFade(0f, 0.5f);

        Fader.Instance.FadeToBlack(1f).OnComplete(() =>
        {
            SceneManager.LoadScene(Scenes.DemoMainScene);
        });
    }

    /// <summary>
    /// Set only when the last thank-you text finishes fading in; until then Submit does nothing
    /// here.
    /// </summary>
    bool _atEndOfThankMessage = false;

    // Update is called once per frame
    void Update ()
    {
        if(_atEndOfThankMessage && Input.GetButtonDown("Submit")) {
            ReturnToJungle();
        }
    }

    public override bool IsOtherInputAllowed()
    {
        // Always false, so this canvas reports that no other input should be allowed while it is
        // up.
        return false;
    }
}
