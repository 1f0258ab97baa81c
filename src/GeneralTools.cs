/*
 * Opens a link by passing it to Unity's Application.OpenURL.
 */
using UnityEngine;

public static class GeneralTools
{
    public static void OpenLink(string url)
    {
        Application.OpenURL(url);
    }
}
