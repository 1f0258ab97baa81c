/*
 * Fires once when a player enters and leads into the battle scene. If the save marks the demo as
 * complete, two message boxes ask for a game mode and then whether to play the tutorial, storing
 * each answer in SaveManager. Closing the second box switches scenes. The boxes are chained
 * through their OnClose events, so the order is mode, then tutorial, then scene. Otherwise the
 * player is stopped and the scene switches at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DemoEnterBattleTrigger : MonoBehaviour
{
    [SerializeField]
    private SwitchSceneOnTrigger _switchSceneTrigger;

    private bool _triggered = false;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Karaoke stores the Karaoke battle mode and Challenge stores the Dotty mode, each with its
    /// own analytics event.
    /// </summary>
    void ShowModeSelector()
    {
        MessageBox modeBox = MessageBox.Show("Game Mode", "Which mode shall we play today?",
                                         new MessageBox.MessageBoxOption("Karaoke", box =>
        {
            SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatKaraokeMode);
            SaveManager.SetSongBattleMode(SongBattleModes.Karaoke);
            return true;
        }), new MessageBox.MessageBoxOption("Challenge", box =>
        {
            SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatChallengeMode);
            SaveManager.SetSongBattleMode(SongBattleModes.Dotty);
            return true;
        }));
        modeBox.OnClose += ShowTutorialSelector;
    }

    /// <summary>
    /// Reads the mode saved by the previous box; Yes marks that mode's tutorial as not done so it
    /// plays again, and No marks it done.
    /// </summary>
    void ShowTutorialSelector()
    {
        // ask if tutorial will be done
        MessageBox tutorialBox = MessageBox.Show("Tutorial", "Play with tutorial?",
                                                 new MessageBox.MessageBoxOption("Yes", box =>
        {
            if (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke)
            {
                SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatKaraokeTutorial);
                SaveManager.SetKaraokeTutorialDone(false);
            }
            else
            {
                SSAnalytics.AddCustomEvent(AnalyticsStrings.RepeatChallengeTutorial);
                SaveManager.SetDottyTutorialDone(false);
            }
            return true;
        }),
                                                 new MessageBox.MessageBoxOption("No", box =>
        {
            if (SaveManager.GetSongBattleMode() == SongBattleModes.Karaoke)
            {
                SaveManager.SetKaraokeTutorialDone(true);
            }
            else
            {
                SaveManager.SetDottyTutorialDone(true);
            }
            return true;
        })
                                                );
        tutorialBox.OnClose += EnterScene;
    }

    void EnterScene()
    {
        _switchSceneTrigger.SwitchScene();
    }

    /// <summary>
    /// This function activates OnTriggerEnter2D with the first player in the scene
    /// </summary>
    public void ManualTrigger()
    {
        // Uses whichever PlatformerPlayer FindObjectOfType returns, which must exist and carry a
        // Collider2D.
        OnTriggerEnter2D(FindObjectOfType<PlatformerPlayer>().GetComponent<Collider2D>());
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (_triggered)
        {
            return;
        }
        if (col != null && col.gameObject.GetComponent<PlatformerPlayer>())
        {
            // Set before either branch runs, so later entries are ignored even when neither branch
            // applies.
            _triggered = true;
            if (SaveManager.GetDemoComplete())
            {
                // Go straight to battle
                ShowModeSelector();
            }
            else if (_switchSceneTrigger)
            {
                SSAnalytics.AddCustomEvent(AnalyticsStrings.StartDemoBattleFirstTime);

                // otherwise "play" the tutorial
                PlatformerPlayer player = col.gameObject.GetComponent<PlatformerPlayer>();
                // Movement is disabled and velocity cleared so the player stands still while the
                // scene changes.
                player.Movement.CanMove = false;
                player.Movement.RigidBody.velocity = Vector2.zero;
                _switchSceneTrigger.SwitchScene();
            }
        }
    }
}
