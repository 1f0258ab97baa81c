/*
 * Base for canvases: a spawn name, a hidden flag, and abstract hide, show, close and
 * input-permission hooks.
 */
using UnityEngine;

public abstract class CanvasBase : MonoBehaviour
{
    public string SpawnName { get; set; }
    public bool IsHidden { get; set; }

    public abstract void Hide();
    public abstract void Show();
    public abstract void Close();
    public abstract bool IsOtherInputAllowed();
}
