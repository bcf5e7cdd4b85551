/*
 * Draws a smoothed frames-per-second label as a debug overlay and provides the menu option that
 * toggles it through a PlayerPrefs key.
 */
using UnityEngine;


// ==================================================
// This handles the miscellaneous job of debugging and testing the application and reporting FPS

// ==================================================
namespace Priralin
{
    public class  FPSCounter
    {
        static public void DrawFPS()
        {
            // Moves the average 5% of the way toward the latest frame time. From the starting 0, a
            // 0.016 s frame gives 0.0008, so the first reading is 1250 FPS, which settles toward
            // 62.5 over later calls.
            averageDelta += ( Time.deltaTime - averageDelta ) * .05f;
            float FPSlevel= 1.0f / averageDelta;

            DebugGUI.Label( new Rect( 10, 10, 100, 30), string.Empty + FPSlevel );
        }

        static float averageDelta= 0.0f;

        static public void DebugMenuOption( out string buttonText, bool pressed)
        {
            int toggle= PlayerPrefs.GetInt( "Priralin.FPSCounter", 0 );

            if ( pressed )
            {
                toggle= toggle != 0 ? 0 : 1;
                PlayerPrefs.SetInt( "Priralin.FPSCounter", toggle );
            }

            if ( toggle == 1 )
            {
                buttonText= "FPS ON" ;
            }
            else
            {
                buttonText= "FPS OFF" ;
            }
        }
    }
}
