/*
 * Shows a sequence string by writing it into the assigned UI Text field.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridGameCanvas : MonoBehaviour {

    [SerializeField]
    private Text _sequenceText;

	// Use this for initialization
	void Start () {
	
	}

    public void SetSequence(string sequence) {
        _sequenceText.text = sequence;
    }
}
