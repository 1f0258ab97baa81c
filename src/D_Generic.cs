/*
 * Wraps one dialog sequence loaded from a resource file and plays it on a dialog canvas obtained
 * from the canvas manager. LoadDialog must run before either play method. Play opens the canvas
 * and plays it, while PlayFromStart replays on the canvas kept by an earlier InitCanvas or Play
 * call.
 */
using UnityEngine;

public class D_Generic : MonoBehaviour
{
    public DialogSequence DialogSeq { get; set; }

    private DialogCanvas _canvas;
    public DialogCanvas Canvas
    {
        get { return _canvas; }
    }

    public DialogSequenceEndDelegate OnComplete;

    public void LoadDialog(string dialogFileName)
    {
        DialogSeq = DialogSequence.Load(dialogFileName);
    }

    public void AddCallback(int dialogId, DialogSequenceEndDelegate callback)
    {
        // Ids outside 0 to Count-1 are ignored: with three dialogs, only 0, 1 and 2 attach the
        // callback.
        if (DialogSeq == null ||
            dialogId < 0 ||
            dialogId >= DialogSeq.Dialogs.Count ||
            callback == null)
        {
            return;
        }
        DialogSeq.Dialogs[dialogId].OnDialogEnd += callback;
    }

    /// <summary>
    /// Adds a new forwarding handler on each call; the canvas clears its OnComplete after firing,
    /// so one handler is needed per played sequence.
    /// </summary>
    public void InitCanvas(bool allowDuplicate = false)
    {
        // Load dialog canvas
        _canvas = (DialogCanvas)CanvasManager.Instance.Open(CanvasNames.DialogCanvas, allowDuplicate, false, null); //bypass duplicate if we already created one

        // Setup DialogCanvas complete callback
        _canvas.OnComplete += delegate ()
        {
            if (OnComplete != null)
            {
                OnComplete();
            }
        };
    }

    public void PlayFromStart()
    {
        _canvas.Show();
        _canvas.PlaySequence(DialogSeq);
    }

    public void Play(bool allowDuplicate = false)
    {
        InitCanvas(allowDuplicate);

        // Play
        _canvas.Show();
        _canvas.PlaySequence(DialogSeq);
    }
}
