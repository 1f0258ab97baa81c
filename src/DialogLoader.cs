/*
 * On Start, loads the sequence named by _dialogFile, opens a dialog canvas and plays it at once.
 * LoadDialog loads the same file on its own and only logs each speaker and line, without playing
 * anything.
 */
using UnityEngine;

public class DialogLoader : MonoBehaviour
{
    [SerializeField]
    private string _dialogFile;

    public void LoadDialog()
    {
        // Load throws here if the file is missing.
        DialogSequence sequence = DialogSequence.Load(_dialogFile);

        print("Loading: " + _dialogFile);

        // print out text
        foreach (Dialog dialog in sequence.Dialogs)
        {
            print(dialog.Speaker + ": " + dialog.Speech);
        }
    }
    
    private void Start()
    {
        DialogSequence sequence = DialogSequence.Load(_dialogFile);

        // Load dialog canvas
        var dialogCanvas = (DialogCanvas)CanvasManager.Instance.Open(CanvasNames.DialogCanvas, false, false, null);

        // Play
        dialogCanvas.Show();
        dialogCanvas.PlaySequence(sequence);
    }
}
