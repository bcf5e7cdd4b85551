/*
 * Shows the screen resolution as a debug overlay for five seconds after the size changes; the
 * overlay is toggled from the menu and stored in PlayerPrefs. GuiUpdate compares the current size
 * with the last size it recorded, and the menu option resets that record so the resolution appears
 * as soon as the overlay is switched on.
 */
using UnityEngine;

// ==================================================
// This handles the miscellaneous job of debugging and testing the application and displaying the screen resolution

// ==================================================
namespace Priralin
{
    public class ScreenResWatcher
    {
        static int[] screenDimensions = new int[ 2 ];
        static bool firstUpdate = false;
        static float timeToShow= 0.0f;

        //----------------------------------------------------
        public static void GuiUpdate()
        {
            if ( !firstUpdate )
            {
                // A size that differs from the recorded one is stored and restarts the five-second
                // countdown.
                if ( screenDimensions[ 0 ] != Screen.width || screenDimensions[ 1 ] != Screen.height )
                {
                    UpdateScreenDimensions();
                    timeToShow= 5.0f; // 5 seconds showing
                }
            }
            else
            {
                UpdateScreenDimensions();
            }

            if ( timeToShow > 0.0f ) // for 5 seconds
            {
                int displayWidth= 150;
                DebugGUI.Label( new Rect( Screen.width - displayWidth, 0, 300, 20), "Resolution " + Screen.width.ToString() + "x" + Screen.height.ToString() );

                // Counts down by frame time on each call, so the label disappears once five
                // seconds of frame time have passed.
                timeToShow -= Time.deltaTime;
            }
        }

        //----------------------------------------------------
        static void UpdateScreenDimensions()
        {
            screenDimensions[ 0 ]   = Screen.width;
            screenDimensions[ 1 ]   = Screen.height;

            firstUpdate = false;
        }

        //----------------------------------------------------
        public static void DebugMenuOption( out string buttonText, bool pressed)
        {
            int val= PlayerPrefs.GetInt( "Priralin.ScreenResWatcher", 0 );

            if ( pressed )
            {
                val= val != 0 ? 0 : 1;
                PlayerPrefs.SetInt( "Priralin.ScreenResWatcher", val );

                if ( val == 1 )
                {
                    // Switching the overlay on clears the countdown and the recorded size, so the
                    // next GuiUpdate sees a change and shows the current resolution.
                    firstUpdate    = false;
                    timeToShow     = 0;
                    screenDimensions[ 0 ]= screenDimensions[ 1 ]= -1; // anything != of Screen.width & Screen.height
                }
            }

            if ( val == 1 )
            {
                buttonText= "Screen Res ON"           ;
            }
            else
            {
                buttonText= "Screen Res OFF"          ;
            }
        }
    }
}
