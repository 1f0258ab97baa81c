/*
 * Forwards the first character typed in a frame, upper-cased, to GridGameController.ProcessInput.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GridGameInput : MonoBehaviour
{
    [SerializeField] private GridGameController _controller;

    private void Start()
    {
    }
    private void Update()
    {
        if (Input.anyKeyDown)
        {
            // Some keys set anyKeyDown without producing typed text; those frames are skipped.
            if (Input.inputString.Length <= 0)
            {
                return;
            }
            var key = Input.inputString[0].ToString().ToUpper();
            
            _controller.ProcessInput(key);
        }

    }
}
