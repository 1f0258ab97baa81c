/*
 * Loads the prototype post-game sequence in Awake. Play opens a dialog canvas, forwards its
 * completion to OnComplete, then shows the canvas and starts the sequence.
 */
using UnityEngine;

public class D_ProtoPostGame : MonoBehaviour
{
    public DialogSequenceEndDelegate OnComplete;

    public DialogSequence DialogSeq { get; set; }

    private void Awake()
    {
        DialogSeq = DialogSequence.Load(DialogNames.PrototypePeaPostgame);
    }

    public void Play()
    {
        // Load dialog canvas
        var dialogCanvas = (DialogCanvas)CanvasManager.Instance.Open(CanvasNames.DialogCanvas, false, false, null);

        // Setup DialogCanvas complete callback
        dialogCanvas.OnComplete += delegate ()
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
        };

        // Play
        dialogCanvas.Show();
        dialogCanvas.PlaySequence(DialogSeq);
    }
}
