/*
 * Keeps an on-screen text log. Print splits messages into timestamped lines and holds at most 100
 * of them. DrawLog places a box from a size mode and an alignment, then draws the newest text at
 * the bottom. Recompute rewraps the stored lines to the box width only when the box has moved or
 * resized, or when Print or a menu option sets needsToRecompute. The menu options toggle the log
 * and cycle its alignment and size, and all three are stored in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;

// idea
// http://wiki.unity3d.com/index.php/GUIDraw


// ==================================================
// This handles the miscellaneous job of debugging and testing the application and handling the graphical log

// ==================================================
namespace Priralin
{
    public class Log
    {
        /// <summary>
        /// One log line and the colour it is drawn in.
        /// </summary>
        private struct Message
        {
            public string str;
            public Color color;
        }

        /// <summary>
        /// Fractions of the screen used by the Relative size, and by the narrow side of Wide and
        /// Tall.
        /// </summary>
        static float relativeWidth		= 0.5f;
        static float relativeHeight		= 0.33f;

        /// <summary>
        /// Padding inside the box; twice this amount is taken off the wrap width.
        /// </summary>
        static float border				= 5.0f;
        static float borderTimesTwo     = border * 2;

        static LogAlignment alignment	= LogAlignment.TopMiddle;
        static LogSize		size		= LogSize.Relative;

        /// <summary>
        /// Cap on stored lines. Each line of a multi-line message counts as one entry, and the
        /// oldest entry is dropped first.
        /// </summary>
        static int MAX_MESSAGES			= 100;

        static string title				= "LOG";
        /// <summary>
        /// Box placed by the latest DrawLog; previousRect holds the one before, so a change can
        /// trigger rewrapping.
        /// </summary>
        static Rect boxRect				= new Rect();
        static Rect previousRect		= new Rect();

        /// <summary>
        /// Height of one label line, measured from the letter A on each DrawLog.
        /// </summary>
        static float lineHeight			= 0;
        static bool needsToRecompute	= false;

        /// <summary>
        /// messages holds the printed lines oldest first; lines holds their wrapped pieces for
        /// display, newest first.
        /// </summary>
        static Queue<Message> messages	= new Queue<Message>();
        static Queue<Message> lines		= new Queue<Message>();

        /// <summary>
        /// DebugUtils draws the log only when this is true; it is reloaded from PlayerPrefs
        /// whenever DebugMenuOption runs.
        /// </summary>
        public static bool enabled		= false;

        public enum LogAlignment
        {
            TopLeft, TopMiddle, TopRight, Left, Middle, Right, BottomLeft, BottomMiddle, BottomRight
        }

        public enum LogSize
        {
            Relative, Wide, Tall, Full
        }

        //----------------------------------------------------
        // Static constructor
        static Log()
        {
            // Static field initializers run before this body, so the stored alignment, or TopLeft
            // when none is stored, replaces the TopMiddle set above.
            int storedInt= PlayerPrefs.GetInt( "Priralin.Log_alignment", (int)LogAlignment.TopLeft );
            alignment= ( LogAlignment )storedInt;

            storedInt= PlayerPrefs.GetInt( "Priralin.Log_size", (int)LogSize.Relative );
            size= ( LogSize )storedInt;
        }

        //----------------------------------------------------
        public static void PrintStackTrace()
        {
            Print( Environment.StackTrace );
        }

        //----------------------------------------------------
        public static void Print( string message )
        {
            Print( message, Color.white );
        }
        
        //----------------------------------------------------
        public static void Print( string message, Color color )
        {
            // TimeSpan.Minutes runs from 0 to 59, so whole hours do not appear in the timestamp.
            TimeSpan ts		= System.TimeSpan.FromSeconds( Time.realtimeSinceStartup );
            int millis		= ts.Milliseconds;

            // Milliseconds are divided by 10 to show hundredths in two digits, so 250 ms shows as 25
            // and 50 ms as 05.
            if ( millis > 0 )
            {
                millis /= 10;
            }

            // Example: 125.25 s since startup gives 2 min, 5 s and 250 ms, printed as [02:05:25].
            string timeStr	= string.Format("[{0:00}:{1:00}:{2:00}]", ts.Minutes, ts.Seconds, millis);

            // Each line of the message becomes its own entry in the same colour; an empty message
            // adds nothing.
            using ( StringReader reader = new StringReader( message ) )
            {
                string line = string.Empty;

                do
                {
                    line = reader.ReadLine();

                    if (line != null)
                    {
                        Message mes;
                        mes.str	  = timeStr + " " + line;
                        mes.color = color;

                        messages.Enqueue( mes );

                        if ( messages.Count > MAX_MESSAGES )
                        {
                            messages.Dequeue();
                        }

                        // Only the first line carries the timestamp; later lines start with a
                        // single space.
                        timeStr= string.Empty;
                    }

                } while ( line != null );

            }

            needsToRecompute = true;
        }

        //----------------------------------------------------
        public static void DebugMenuOption( out string buttonText, bool pressed)
        {
            // Read from PlayerPrefs on every call, so enabled follows the stored toggle whenever
            // the menu lists this option.
            enabled = ( PlayerPrefs.GetInt( "Priralin.Log_enabled", 0 ) == 1 ) ? true : false;

            if ( pressed )
            {
                enabled = !enabled;
                PlayerPrefs.SetInt( "Priralin.Log_enabled", !enabled ? 0 : 1 );
            }

            if ( enabled )
            {
                buttonText= "Log ON"   ;
            }
            else
            {
                buttonText= "Log OFF"  ;
            }

            needsToRecompute = true;
        }

        //----------------------------------------------------
        public static void DebugMenuAlignmentOption( out string buttonText, bool pressed)
        {
            if ( pressed )
            {
                // Steps through the nine alignments in declaration order and wraps from
                // BottomRight back to TopLeft.
                alignment= ( LogAlignment ) (alignment + 1);

                if ( alignment > Log.LogAlignment.BottomRight )
                {
                    alignment= Log.LogAlignment.TopLeft;
                }
            }

            // Written on every call, pressed or not, so the stored value matches what the label
            // shows.
            PlayerPrefs.SetInt( "Priralin.Log_alignment", ( int )alignment );
            buttonText= "Log " + Enum.GetName( typeof( Log.LogAlignment ), alignment );

            needsToRecompute = true;
        }

        //----------------------------------------------------
        public static void DebugMenuSizeOption( out string buttonText, bool pressed)
        {
            if ( pressed )
            {
                // Cycles Relative, Wide, Tall, Full, then back to Relative.
                size= ( LogSize ) (size + 1);

                if ( size > Log.LogSize.Full )
                {
                    size= Log.LogSize.Relative;
                }
            }

            PlayerPrefs.SetInt( "Priralin.Log_size", ( int )size );
            buttonText= "Log " + Enum.GetName( typeof( Log.LogSize ), size );

            needsToRecompute = true;
        }

        //----------------------------------------------------
        public static void DrawLog()
        {
            // Rebuilt on each call; a size outside the four named values leaves the box at zero
            // size.
            boxRect			= new Rect();
            lineHeight		= GUI.skin.label.CalcSize( new GUIContent( "A" ) ).y;
            float width		= Screen.width;
            float height	= Screen.height;

            // Example on an 800x600 screen: the log is 400 by 198, centred at x 200, y 201, and
            // the right and bottom positions are x 400 and y 402, so Relative with BottomRight
            // gives the box (400, 402, 400, 198).
            float logWidth	= width  * relativeWidth;
            float logHeight	= height * relativeHeight;

            float logX		= ( width  - logWidth  ) / 2;
            float logY		= ( height - logHeight ) / 2;

            float logWidthInverted  = width  - logWidth;
            float logHeightInverted = height - logHeight;

            switch ( size )
            {
                case LogSize.Relative:
                {
                    switch ( alignment )
                    {
                        case LogAlignment.TopLeft:		boxRect.Set( 0,					0,					logWidth, logHeight ); break;
                        case LogAlignment.TopMiddle:	boxRect.Set( logX,				0,					logWidth, logHeight ); break;
                        case LogAlignment.TopRight:		boxRect.Set( logWidthInverted,	0,					logWidth, logHeight ); break;

                        case LogAlignment.Left:			boxRect.Set( 0,					logY,				logWidth, logHeight ); break;
                        case LogAlignment.Middle:		boxRect.Set( logX,				logY,				logWidth, logHeight ); break;
                        case LogAlignment.Right:		boxRect.Set( logWidthInverted,	logY,				logWidth, logHeight ); break;

                        case LogAlignment.BottomLeft:	boxRect.Set( 0,					logHeightInverted,	logWidth, logHeight ); break;
                        case LogAlignment.BottomMiddle: boxRect.Set( logX,				logHeightInverted,	logWidth, logHeight ); break;
                        case LogAlignment.BottomRight:	boxRect.Set( logWidthInverted,	logHeightInverted,	logWidth, logHeight ); break;

                        default:						boxRect.Set( 0, 0,  logWidth, logHeight ); break;
                    }

                    break;
                }

                case LogSize.Full:
                {
                    boxRect.Set( 0, 0, width, height );
                    break;
                }

                case LogSize.Wide:
                {
                    // Wide spans the full width and takes only the row from the alignment; Tall
                    // below spans the full height and takes only the column.
                    if ( alignment == LogAlignment.TopLeft || alignment == LogAlignment.TopMiddle || alignment == LogAlignment.TopRight )
                    {
                        boxRect.Set( 0, 0, width, logHeight );
                    }
                    else if ( alignment == LogAlignment.Left || alignment == LogAlignment.Middle || alignment == LogAlignment.Right )
                    {
                        boxRect.Set( 0, logY, width, logHeight );
                    }
                    else if ( alignment == LogAlignment.BottomLeft || alignment == LogAlignment.BottomMiddle || alignment == LogAlignment.BottomRight )
                    {
                        boxRect.Set( 0, logHeightInverted, width, logHeight );
                    }

                    break;
                }

                case LogSize.Tall:
                {
                    if ( alignment == LogAlignment.TopLeft || alignment == LogAlignment.Left || alignment == LogAlignment.BottomLeft )
                    {
                        boxRect.Set( 0, 0, logWidth, height );
                    }
                    else if ( alignment == LogAlignment.TopMiddle || alignment == LogAlignment.Middle || alignment == LogAlignment.BottomMiddle )
                    {
                        boxRect.Set( logX, 0, logWidth, height );
                    }
                    else if ( alignment == LogAlignment.TopRight || alignment == LogAlignment.Right || alignment == LogAlignment.BottomRight )
                    {
                        boxRect.Set( logWidthInverted, 0, logWidth, height );
                    }

                    break;
                }
            }

            // The box is drawn first, so the labels that follow are drawn on top of it.
            DebugGUI.Box( boxRect, title );

            // Wrapping depends on the box size, so a move or resize since the last call, or a new
            // message or menu change, rebuilds the lines.
            if ( previousRect != boxRect || needsToRecompute )
            {
                Recompute();
                needsToRecompute= false;
            }

            Message[] line = new Message[ lines.Count ];
            lines.CopyTo( line, 0 );
            
            int count = 0;

            // lines holds the newest pieces first, so index 0 is drawn at the bottom and each
            // later piece one lineHeight higher. On a box ending at y 600 with 20-pixel lines, the
            // first piece sits at y 580 and the next at 560.
            for ( int i = 0; i < line.Length; ++ i )
            {
                Message msg= line[ i ];
                DebugGUI.Label( new Rect( boxRect.xMin + border, boxRect.yMax - lineHeight - lineHeight * count, boxRect.width, lineHeight ), msg.str, msg.color, Color.black );
                ++count;
            }

            // Kept so the next call can tell whether the box has changed.
            previousRect = boxRect;
        }

        //----------------------------------------------------
        // re-compute the lines the won't produce any text overflow and keep the 
        // y order, i.e., newer messages are at the bottom
        static private void Recompute()
        {
            // Walks the messages from newest to oldest and stops once the used height passes the
            // box height minus one border; the height check comes only after all pieces of a
            // message have been added.
            float heightUsed = 0;
            lines.Clear();

            // an Array of the messages in our queue
            Message[] messagesArray = messages.ToArray();

            // start by the last element of the queue, i.e., the newest message, to the latest one.
            for ( int j = messagesArray.Length - 1; j >= 0; --j )
            {
                Message message			= messagesArray[ j ];

                // The wrap width leaves one pixel plus a border on each side, so a 400-wide box
                // wraps at 389.
                Message[] oldLines		= MessageToLines( message, boxRect.width - 1 - borderTimesTwo );

                for ( int i = 0; i < oldLines.Length; ++i )
                {
                    lines.Enqueue( oldLines[ i ] );
                    heightUsed += lineHeight;
                }

                if ( heightUsed > boxRect.height - border )
                {
                    break;
                }
            }
        }

        //----------------------------------------------------
        // take a message and, breaking it into chars, accummulate them until the line width exceeds the max width allowed.
        // When such point is reached, we add a new simple line with the string we were accommulating
        static private Message[] MessageToLines( Message message, float width )
        {
            List<Message> newLines	= new List<Message>();
            int i					= 0;
            string curMessageInline = string.Empty;

            // An empty string skips the loop and yields no pieces, so that message takes no space.
            while ( i < message.str.Length )
            {
                string curMessageInlineCopy = curMessageInline = curMessageInline + message.str[i];

                // The character that pushes the measured width past the limit stays at the end of
                // the emitted piece, and the next piece starts empty.
                if ( GUI.skin.label.CalcSize( new GUIContent( curMessageInlineCopy ) ).x > width )
                {
                    newLines.Add( new Message() { str= curMessageInlineCopy, color = message.color } );
                    curMessageInline = string.Empty;
                }
                else
                {
                    curMessageInline = curMessageInlineCopy;
                }

                ++i;

                // Adds the leftover text as the last piece once the final character has been
                // consumed.
                if ( i >= message.str.Length && curMessageInline.Length > 0 )
                {
                    newLines.Add( new Message() { str = curMessageInline, color = message.color } );
                }
            }

            // Reversed so the last piece comes first, which matches the newest-first order
            // Recompute builds and the bottom-up drawing in DrawLog.
            newLines.Reverse();
            return newLines.ToArray();
        }
    }
}
