/*
 * Holds a dialog sequence read from XML: an ordered Dialogs list played by index, and an optional
 * Events list looked up by name. Load deserializes a TextAsset from Resources, and
 * LoadAllPortraits passes each portrait and sound name to ObjectCacher before DialogCanvas
 * retrieves them during play. The shared no-argument end delegate is declared here and used by
 * Dialog, the canvas and the D_ components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public delegate void DialogSequenceEndDelegate();

[XmlRoot("DialogSequence")]
public class DialogSequence
{
    [XmlArray("Dialogs"), XmlArrayItem("Dialog")]
    public List<Dialog> Dialogs;
    /// <summary>
    /// Reads the last dialog's end delegate and cannot add to it; an empty Dialogs list throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public DialogSequenceEndDelegate OnComplete
    {
        get
        {
            return Dialogs[Dialogs.Count - 1].OnDialogEnd;
        }
    }

    [XmlArray("Events"), XmlArrayItem("Dialog")]
    public List<Dialog> Events;

    /// <summary>
    /// Path is relative to a Resources folder and has no extension. A missing asset throws on
    /// xmlAsset.text.
    /// </summary>
    public static DialogSequence Load(string dialogFile)
    {
        // Resources.Load returns null for a path that does not exist.
        TextAsset xmlAsset = Resources.Load<TextAsset>(dialogFile);

        XmlSerializer serializer = new XmlSerializer(typeof(DialogSequence));

        StringReader reader = new StringReader(xmlAsset.text);
        // XmlSerializer throws InvalidOperationException on malformed XML or a wrong root element.
        DialogSequence loadedSequence = serializer.Deserialize(reader) as DialogSequence;

         return loadedSequence;
    }

    public void LoadAllPortraits()
    {
        foreach (Dialog dialog in Dialogs)
        {
            if (!string.IsNullOrEmpty(dialog.Portrait))
            {
                // Portraits are registered as either type, which matches the Sprite and animator
                // branches in DialogCanvas.SetupDialog.
                ObjectCacher.CacheAsType(dialog.Portrait, typeof(Sprite), typeof(RuntimeAnimatorController));
            }
            if (!string.IsNullOrEmpty(dialog.Portrait2))
            {
                ObjectCacher.CacheAsType(dialog.Portrait2, typeof(Sprite), typeof(RuntimeAnimatorController));
            }
            if (!string.IsNullOrEmpty(dialog.Sound))
            {
                ObjectCacher.CacheAsType(dialog.Sound, typeof(AudioClip));
            }
        }
        if (Events == null)
        {
            return;
        }

        // load events too
        foreach (Dialog dialog in Events)
        {
            if (!string.IsNullOrEmpty(dialog.Portrait))
            {
                ObjectCacher.CacheAsType(dialog.Portrait, typeof(Sprite), typeof(RuntimeAnimatorController));
            }
            if (!string.IsNullOrEmpty(dialog.Portrait2))
            {
                ObjectCacher.CacheAsType(dialog.Portrait2, typeof(Sprite), typeof(RuntimeAnimatorController));
            }
            if (!string.IsNullOrEmpty(dialog.Sound))
            {
                ObjectCacher.CacheAsType(dialog.Sound, typeof(AudioClip));
            }
        }
    }

    /// <summary>
    /// Matching ignores case and the first match wins: with events Door and door listed in that
    /// order, GetEvent("DOOR") returns Door. It returns null if Events is null or nothing matches.
    /// </summary>
    public Dialog GetEvent(string eventName)
    {
        if (Events == null)
        {
            return null;
        }
        foreach (Dialog dialog in Events)
        {
            if (string.Equals(dialog.Event, eventName, StringComparison.OrdinalIgnoreCase))
            {
                return dialog;
            }
        }
        return null;
    }
}
