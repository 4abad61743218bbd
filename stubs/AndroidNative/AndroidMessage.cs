// Stand-in for the Android Native plugin's native pop-ups (AndroidMessage, AndroidDialogTheme,
// AndroidDialogResult, AN_PoupsProxy): each is printed; a message dialog waits for the player,
// whom the host answers for through UnityStandIn.AndroidDialogs.
using System;
using System.Collections.Generic;

/// <summary>A one-button message dialog; ActionComplete is raised when the player answers it.</summary>
public class AndroidMessage
{
    public event Action<AndroidDialogResult> ActionComplete;

    internal readonly string Text;

    private AndroidMessage(string text) { Text = text; }

    public static AndroidMessage Create(string title, string message, string ok) =>
        Create(title, message, ok, AndroidDialogTheme.Holo);

    public static AndroidMessage Create(string title, string message, string ok, AndroidDialogTheme theme)
    {
        var dialog = new AndroidMessage(title + ": " + message + " [" + ok + "]");
        Console.WriteLine("[dialog] " + dialog.Text);
        UnityStandIn.AndroidDialogs.Pending.Add(dialog);
        return dialog;
    }

    internal void Answer(AndroidDialogResult result) => ActionComplete?.Invoke(result);
}

public enum AndroidDialogTheme { Holo }

/// <summary>The player's answer; a one-button message has only the default one.</summary>
public enum AndroidDialogResult { }

/// <summary>A message pop-up that needs no answer.</summary>
public static class AN_PoupsProxy
{
    public static void showMessage(string title, string message) =>
        Console.WriteLine("[message] " + title + ": " + message);
}

namespace UnityStandIn
{
    /// <summary>
    /// The host's side of the native dialogs: the dialogs waiting for the player, oldest first, and
    /// the player's answer to the oldest one.
    /// </summary>
    public static class AndroidDialogs
    {
        internal static readonly List<AndroidMessage> Pending = new List<AndroidMessage>();

        public static int Count => Pending.Count;

        /// <summary>The oldest waiting dialog as printed (title: message [button]), null when none waits.</summary>
        public static string Current => Pending.Count > 0 ? Pending[0].Text : null;

        /// <summary>Answers the oldest waiting dialog (pressing its button); false when none waits.</summary>
        public static bool Answer()
        {
            if (Pending.Count == 0) return false;
            var dialog = Pending[0];
            Pending.RemoveAt(0);
            dialog.Answer(default);
            return true;
        }
    }
}
