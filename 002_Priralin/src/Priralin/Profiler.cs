/*
 * Measures nested, named sections of a frame with Time.realtimeSinceStartup. StartSection pushes a
 * name and records its start time; EndSection pops the latest name and adds the elapsed time to
 * that name's total; StartFrame zeroes the totals. Calls must come in StartSection/EndSection
 * pairs, and every method does nothing while enabled is false. GetReport lists the totals,
 * indented by nesting level, and DrawInfo shows the report in the bottom-right corner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// ==================================================
// This handles the miscellaneous job of debugging and testing the application 
// and reporting how much time does it take to do certain processes

// ==================================================
namespace Priralin
{
    public class Profiler
    {
        //----------------------------------------------------
        static Dictionary<string, float> sectionTimes	= new Dictionary<string, float>();
        /// <summary>
        /// Time spent in each section name this frame; a name started twice in one frame adds up
        /// both runs.
        /// </summary>
        static Dictionary<string, float> totalTimes		= new Dictionary<string, float>();

        /// <summary>
        /// Nesting depth at which each name was last started, 0 for the outermost.
        /// </summary>
        static Dictionary<string, int> levels			= new Dictionary<string, int>();

        static Stack<string> currentSections			= new Stack<string>();
        public static bool enabled						= false;

        //----------------------------------------------------
        public static void StartSection( string sectionName )
        {
            if ( !enabled )
            {
                return;
            }

            currentSections.Push( sectionName );

            float secStartTime			= Time.realtimeSinceStartup;
            sectionTimes[ sectionName ]	= secStartTime;

            levels[ sectionName ]		= currentSections.Count - 1;
        }

        //----------------------------------------------------
        public static void EndSection()
        {
            if ( !enabled )
            {
                return;
            }

            float endTime	= Time.realtimeSinceStartup;
            // Popping an empty stack throws, so an EndSection without a matching StartSection
            // fails.
            string name		= currentSections.Pop();

            if ( name != null )
            {
                float secStartTime = sectionTimes[ name ];

                float length = endTime - secStartTime;

                if ( !totalTimes.ContainsKey( name ) )
                {
                    totalTimes[ name ] = 0;
                }

                float val = totalTimes[ name ];
                totalTimes[ name ] = length + val;
            }
        }

        //----------------------------------------------------
        public static void StartFrame()
        {
            if ( !enabled )
            {
                return;
            }

            // The names are copied out first because setting dictionary values while enumerating
            // the dictionary can throw. The keys stay with zero values, so a section that does not
            // run this frame still appears in the report with 0.
            Stack<string> k= new Stack<string>();

            foreach ( KeyValuePair< string, float> curElem in sectionTimes )
            {
                k.Push( curElem.Key );
            }

            while ( k.Count != 0 )
            {
                string name				= k.Pop();

                float valDummy			= totalTimes[ name ];
                totalTimes[ name ]		= 0.0f;
                sectionTimes[ name ]	= 0.0f;
            }
        }

        //----------------------------------------------------
        public static string GetReport()
        {
            string result = "== ZALLAFENProfiler information ==\n";

            result += "Frame time=" + Time.deltaTime + "\n";

            int level;

            foreach ( KeyValuePair< string, float> curElem in totalTimes )
            {
                // Example: with "Main loop" started at depth 0 and "UISystem.Update()" started
                // inside it at depth 1, the second is listed with two leading spaces.
                level = levels[ curElem.Key ];
                {
                    for ( int j = 0; j < level; ++j )
                    {
                        result += "  ";
                    }

                    result += curElem.Key + " " + curElem.Value + "\n";
                }
            }

            return result;
        }

        //----------------------------------------------------
        public static void DebugMenuOption( out string buttonText, bool pressed)
        {
            if ( pressed )
            {
                // Not stored in PlayerPrefs, so the profiler starts switched off on each launch.
                enabled = !enabled;
            }

            if ( enabled )
            {
                buttonText= "Profiler ON" ;
            }
            else
            {
                buttonText= "Profiler OFF" ;
            }
        }

        //----------------------------------------------------
        public static void DrawInfo()
        {
            string report = GetReport();

            int windowWidth  = 400;
            int windowHeight = 300;

            // GUI rectangles are measured from the top-left, so this 400 by 300 area sits in the
            // bottom-right corner.
            DebugGUI.Label( new Rect( Screen.width - windowWidth, Screen.height - windowHeight,
                windowWidth, windowHeight), report );
        }
    }
}
