// Stand-in for the Android native plug-in: AndroidMessage, a native dialog that waits until the Player or a test answers it.
//
// Create logs the dialog to the console and adds it to AndroidMessage.Open (dialogs not answered
// yet, oldest first); AndroidMessage.Last is the newest of them. Answer(AndroidDialogResult.YES)
// presses the first button, Answer(AndroidDialogResult.NO) the second; either closes the dialog
// and raises ActionComplete. Nothing answers a dialog by itself.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidMessage
{
    private static readonly List<AndroidMessage> _open = new List<AndroidMessage>();

    private AndroidMessage(string title, string message, string[] buttons)
    {
        Title = title;
        Message = message;
        Buttons = buttons;
    }

    public event Action<AndroidDialogResult> ActionComplete;

    public string Title { get; private set; }

    public string Message { get; private set; }

    public string[] Buttons { get; private set; }

    /// <summary>
    /// Dialogs shown and not answered yet, oldest first.
    /// </summary>
    public static IList<AndroidMessage> Open
    {
        get { return _open.AsReadOnly(); }
    }

    /// <summary>
    /// The newest dialog not answered yet, or null.
    /// </summary>
    public static AndroidMessage Last
    {
        get { return _open.Count > 0 ? _open[_open.Count - 1] : null; }
    }

    public static AndroidMessage Create(string title, string message, string ok)
    {
        return Show(new AndroidMessage(title, message, new[] { ok }));
    }

    public static AndroidMessage Create(string title, string message, string yes, string no)
    {
        return Show(new AndroidMessage(title, message, new[] { yes, no }));
    }

    private static AndroidMessage Show(AndroidMessage dialog)
    {
        _open.Add(dialog);
        Debug.Log("[AndroidMessage] " + dialog.Title + ": " + dialog.Message + " [" + string.Join(" | ", dialog.Buttons) + "]");
        return dialog;
    }

    /// <summary>
    /// Closes the dialog with the given button and raises ActionComplete.
    /// </summary>
    public void Answer(AndroidDialogResult result)
    {
        if (!_open.Remove(this))
        {
            return;
        }
        Debug.Log("[AndroidMessage] " + Title + ": answered " + result);
        Action<AndroidDialogResult> handler = ActionComplete;
        if (handler != null)
        {
            handler(result);
        }
    }
}
