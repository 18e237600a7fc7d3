// Plain stand-in for the ControlFreak2 input plug-in: the keys that the host presses.
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2
{
    public static class CF2Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        /// <summary>True in the frame after the host pressed the key; the frame loop lets go of it.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        /// <summary>The host's press, not a plug-in call.</summary>
        public static void Press(KeyCode key)
        {
            pressed.Add(key);
        }
    }
}
