/*
 * Opens a hidden debug menu after three taps in the bottom-left corner and draws one button for
 * each option that other code registers. Update feeds mouse releases into CheckNextPress, which
 * raises a stage counter kept in PlayerPrefs from 0 to 3, or drops it to 0 on a release outside
 * the corner. OnGUI first draws any overlays that are switched on, then draws the option buttons,
 * but only at stage 3. The option list is static, so every instance shares it and it outlives
 * them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


// ==================================================
// This handles the miscellaneous job of debugging and testing the application

// ==================================================
[ExecuteInEditMode]
public partial class DebugUtils : MonoBehaviour
{
    /// <summary>
    /// Left-button state from the previous Update, so a release shows up as held last time and not
    /// held now.
    /// </summary>
    bool wasButtonDown;
    /// <summary>
    /// Last position while the button was held; on release, this position, not the current one,
    /// decides whether the tap was in the corner.
    /// </summary>
    Vector2 mousePos= new Vector2( 0, 0 );

    //----------------------------------------------------
    // All optional menus for debug


    //----------------------------------------------------
    public delegate void OnMenuOption( out string buttonText, bool pressed);
    
    //----------------------------------------------------
    class MenuOptionState
    {
        /// <summary>
        /// The option callback together with whether its button was clicked on the previous OnGUI
        /// pass; OnGUI hands this flag back to the option as pressed.
        /// </summary>
        public OnMenuOption option;
        public bool state;

        //----------------------------------------------------
        public MenuOptionState( OnMenuOption o )
        {
            option= o;
            state= false;
        }

        /// <summary>
        /// Two entries are equal when their options report the same label. Both delegates are
        /// called with pressed false to get the labels, so adding an option runs the callbacks
        /// already in the list, and a label that depends on state is compared as it reads at that
        /// moment.
        /// </summary>
        public override bool Equals( object obj ) 
        {
            if (obj == null) 
            {
                return false;
            }
            MenuOptionState other = obj as MenuOptionState;
            
            if (other == null) 
            {
                return false;
            }
            string otherText;
            other.option( out otherText, false );

            string thisText;
            option( out thisText, false );

            return otherText== thisText;
        }
    }

    //----------------------------------------------------
    static List<MenuOptionState> menuOptions = new List<MenuOptionState>();

    //----------------------------------------------------
    public static void AddMenuOption( OnMenuOption o )
    {
        // Duplicates are rejected by label, so repeated registration, as in Start each time a
        // DebugUtils starts, adds nothing.
        if ( !menuOptions.Contains( new MenuOptionState( o ) ) )
        {
            menuOptions.Add( new MenuOptionState( o ) );
        }
    }

    //----------------------------------------------------
    public static void RemoveAllMenuOptions()
    {
        menuOptions.Clear();
    }

    //----------------------------------------------------
    void Start()
    {
        // Only fixed-rectangle GUI calls are used, so Unity's layout pass for OnGUI is skipped.
        useGUILayout= false;
        
        AddMenuOption( CloseMenuOption );
        AddMenuOption( Priralin.FPSCounter.DebugMenuOption );
        AddMenuOption( Priralin.ScreenResWatcher.DebugMenuOption );
        AddMenuOption( Priralin.Profiler.DebugMenuOption );
        AddMenuOption( Priralin.Log.DebugMenuOption );
        AddMenuOption( Priralin.Log.DebugMenuAlignmentOption );
        AddMenuOption( Priralin.Log.DebugMenuSizeOption );
        AddMenuOption( ResetPlayerPrefsMenuOption );
    }

    //----------------------------------------------------
    void CloseMenuOption( out string buttonText, bool pressed)
    {
        buttonText= "Close Menu";

        if ( pressed )
        {
            // Stage 0 hides the menu; three more corner taps are needed to reopen it.
            PlayerPrefs.SetInt( "ZALLAFENDebug_MenuActivationStage", 0 );
        }
    }

    //----------------------------------------------------
    void ResetPlayerPrefsMenuOption( out string buttonText, bool pressed)
    {
        buttonText= "ResetPlyrPrefs";

        if ( pressed )
        {
            // Removes every stored key, so the menu stage and the FPS and screen-res toggles fall
            // back to their default of 0, which closes the menu.
            PlayerPrefs.DeleteAll();
        }
    }

    //----------------------------------------------------
    void CheckNextPress( Rect r )
    {
        if ( Input.GetMouseButton( 0 )  )
        {
            mousePos= Input.mousePosition;
        }

        if  ( wasButtonDown && !Input.GetMouseButton( 0 ) )    // Finished button press
        {

            // Input.mousePosition has its origin at the bottom-left, so Rect(0, 0, 50, 50) is the
            // 50-pixel square in the bottom-left corner.
            if ( r.Contains( mousePos ) )                           // A valid button menu press
            {
                // Example: three releases in the corner move the stage 0 → 1 → 2 → 3; a release
                // elsewhere at stage 2 drops it back to 0.
                PlayerPrefs.SetInt( "ZALLAFENDebug_MenuActivationStage" , PlayerPrefs.GetInt( "ZALLAFENDebug_MenuActivationStage", 0 ) + 1 );
            }
            else
            {
                PlayerPrefs.SetInt( "ZALLAFENDebug_MenuActivationStage", 0 );  // else reset current button press to 0
            }
        }

        wasButtonDown = Input.GetMouseButton( 0 );
    }

    //----------------------------------------------------
    void Update()
    {
        // Presses are watched only at stages 0 to 2. At stage 3 the menu stays open until Close
        // Menu sets the stage back to 0.
        if ( PlayerPrefs.GetInt( "ZALLAFENDebug_MenuActivationStage", 0 ) == 0 )
        {
            CheckNextPress( new Rect( 0, 0, 50, 50 ) ); // bottom left, stage 0

        }
        else if ( PlayerPrefs.GetInt( "ZALLAFENDebug_MenuActivationStage", 0 ) == 1 ) 
        {
            CheckNextPress( new Rect( 0, 0, 50, 50 ) ); // same corner, stage 1
        }
        else if ( PlayerPrefs.GetInt( "ZALLAFENDebug_MenuActivationStage", 0 ) == 2 ) 
        {
            CheckNextPress( new Rect( 0, 0, 50, 50 ) ); // same corner, stage 2
        }
    }

    //----------------------------------------------------
    public virtual void OnGUI()
    {
        // Overlays are drawn whether or not the menu is open, so anything switched on stays
        // visible after the menu closes.
        DrawUtilsDebug();
        
        if ( PlayerPrefs.GetInt( "ZALLAFENDebug_MenuActivationStage" , 0 ) != 3 )
        {
            return;
        }

        Vector2 buttonSize = new Vector2( 100, 40 );
        Vector2 currFramePos = new Vector2( 0, 0 );

        for ( int i = 0; i < menuOptions.Count; ++i )
        {
            string buttonText;
            // The option gets the click result from the last pass, so a click reported by
            // GUI.Button reaches the option once, on the next pass. Its label is read before the
            // button is drawn, so the label shows the toggle at once.
            menuOptions[ i ].option( out buttonText, menuOptions[i].state );

            menuOptions[i].state= DrawButton( buttonText, ref currFramePos, buttonSize );
        }
    }

    //----------------------------------------------------
    // A button at pos; pos then moves down one button, and to the next column at the screen's foot
    bool DrawButton( string text, ref Vector2 pos, Vector2 size )
    {
        bool pressed= GUI.Button( new Rect( pos.x, pos.y, size.x, size.y ), text );

        pos.y += size.y;
        // Wraps when the next button would cross the bottom edge. With 40-pixel buttons on a
        // 200-pixel-high screen, buttons sit at y 0, 40, 80, 120 and 160; then 200 + 40 exceeds
        // 200, so the sixth button starts at x 100, y 0.
        if ( pos.y + size.y > Screen.height )
        {
            pos.y = 0;
            pos.x += size.x;
        }
        return pressed;
    }

    //----------------------------------------------------
    private void DrawUtilsDebug()
    {
        // FPS
        if ( PlayerPrefs.GetInt( "Priralin.FPSCounter" , 0 ) == 1 )
        {
            // The FPS and screen-res overlays are switched by PlayerPrefs keys that their menu
            // options set; the profiler and log are switched by static flags in their own classes.
            Priralin.FPSCounter.DrawFPS();
        }

        // screen res/screen size/window size
        if ( PlayerPrefs.GetInt( "Priralin.ScreenResWatcher" , 0 ) == 1 )
        {
            Priralin.ScreenResWatcher.GuiUpdate();
        }

        // profiler
        if ( Priralin.Profiler.enabled )
        {
            Priralin.Profiler.DrawInfo();
        }

        // log
        if ( Priralin.Log.enabled )
        {
            Priralin.Log.DrawLog();
        }
    }
}
