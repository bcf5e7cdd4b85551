using UnityEngine;
using System;

namespace Priralin
{
    /// <summary>
    /// Helper class for convenient use of debug rendering
    /// </summary>
    public class DebugGUI
    {
        /// <summary>
        /// Draws a text label with border with custom colors
        /// </summary>
        /// <param name="r">Drawing rectangle</param>
        /// <param name="s">Text</param>
        /// <param name="fontColor">Color of the text</param>
        /// <param name="backgroundColor">Color of the border</param>
        public static void Label(Rect r, String s, Color fontColor, Color backgroundColor)
        {
            // The caller's GUI colour is restored afterwards so other drawing is not tinted.
            Color origGUIColor = GUI.color;

            // By default draw a black 1-pixel border under the text
            Rect r2 = new Rect(r);
            // Offsetting by one pixel down and right makes the background-coloured copy show as a
            // drop shadow.
            r2.x = r.x + 1;
            r2.y = r.y + 1;
            GUI.color = backgroundColor;
            GUI.Label(r2, s);

            // Draw the text on top of border
            GUI.color = fontColor;
            GUI.Label(r, s);

            // Restore the GUI to original system
            GUI.color = origGUIColor;
        }

        /// <summary>
        /// Draws a text label with border
        /// </summary>
        /// <param name="r">Drawing rectangle</param>
        /// <param name="s">Text</param>
        public static void Label(Rect r, String s)
        {
            // Use white as default text color and black as default border color
            Label(r, s, Color.white, Color.black);
        }

        /// <summary>
        /// Draws a custom colored block
        /// </summary>
        /// <param name="r">Drawing rectangle</param>
        /// <param name="s">Text</param>
        public static void Box(Rect r, String s)
        {
            Color origGUIColor = GUI.color;

            // By default draw a black 1-pixel border under the text
            Rect r2 = new Rect(r);
            r2.x = r.x + 1;
            r2.y = r.y + 1;
            GUI.color = Color.black;
            GUI.Box(r2, s);

            // Draw the text on top of border
            GUI.color = Color.white;
            GUI.Box(r, s);

            // Restore the GUI to original system
            GUI.color = origGUIColor;
        }
    }
}
