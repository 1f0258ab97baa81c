using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens canvases from the prefabs in Resources/canvases and keeps the open ones, so scripts can
/// ask whether any of them blocks other input.
/// </summary>
public class CanvasManager : MonoBehaviour
{
    private const string CanvasFolder = "canvases/";

    private static CanvasManager _instance;

    private List<CanvasBase> _openCanvases = new List<CanvasBase>();

    public static CanvasManager Instance
    {
        get
        {
            // Made on first use; a destroyed manager (== null) is replaced by a new one.
            if (_instance == null)
            {
                GameObject managerObject = new GameObject("CanvasManager");
                DontDestroyOnLoad(managerObject);
                _instance = managerObject.AddComponent<CanvasManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Without duplicates, an open canvas of that name is returned instead of a new one.
    /// </summary>
    public CanvasBase Open(string name, bool allowDuplicate = true, bool hideOthers = false, Transform parent = null)
    {
        RemoveGoneCanvases();

        if (!allowDuplicate)
        {
            foreach (CanvasBase openCanvas in _openCanvases)
            {
                if (openCanvas.SpawnName == name)
                {
                    return openCanvas;
                }
            }
        }

        if (hideOthers)
        {
            foreach (CanvasBase openCanvas in _openCanvases)
            {
                openCanvas.Hide();
            }
        }

        GameObject prefab = Resources.Load<GameObject>(CanvasFolder + name);
        GameObject canvasObject = Instantiate(prefab, parent);

        CanvasBase canvas = canvasObject.GetComponent<CanvasBase>();
        canvas.SpawnName = name;
        _openCanvases.Add(canvas);

        return canvas;
    }

    public T Open<T>(string name, bool allowDuplicate = true) where T : CanvasBase
    {
        return (T)Open(name, allowDuplicate);
    }

    public void Close(CanvasBase canvas)
    {
        _openCanvases.Remove(canvas);
        canvas.Close();
    }

    /// <summary>
    /// True when every open canvas other than <paramref name="except"/> lets other input through.
    /// </summary>
    public bool IsOtherInputAllowed(CanvasBase except = null)
    {
        RemoveGoneCanvases();

        foreach (CanvasBase openCanvas in _openCanvases)
        {
            if (openCanvas != except && !openCanvas.IsOtherInputAllowed())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Canvases destroyed with their scene, or by their own Close, compare equal to null.
    /// </summary>
    private void RemoveGoneCanvases()
    {
        _openCanvases.RemoveAll(canvas => canvas == null);
    }
}
