/*
 * Loads the prototype intro sequence in Awake. Play opens a dialog canvas, forwards its completion
 * to this component's OnComplete, then shows the canvas and runs the sequence, so Awake must have
 * run before Play.
 */
using UnityEngine;

public class D_ProtoIntro : MonoBehaviour
{
    public DialogSequenceEndDelegate OnComplete;

    public DialogSequence DialogSeq { get; set; }

    private void Awake()
    {
        DialogSeq = DialogSequence.Load(DialogNames.PrototypePeaIntro);
    }

    private void Start()
    {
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

    /// <summary>
    /// Only logs; it has the no-argument shape of DialogSequenceEndDelegate, so it can be attached
    /// as a per-dialog end callback.
    /// </summary>
    public void OnSecondDialogEnd()
    {
        print("[DPI] 2nd dialog ended!");
    }
}
