/*
 * Reads a line-based key/value text format and wraps the result in typed lookups. Each line is a
 * key, whitespace and a value; '$' starts a comment, and blank lines are skipped. ParseString
 * splits the text into lines and hands each to ParseLine, which writes into one dictionary, so a
 * repeated key keeps its last value. Passing addTo merges new lines into an existing instance in
 * place. ConfigFileContents getters return the caller's default when a key is missing or does not
 * parse, and the _Override getters try "key_N" before "key".
 */
using UnityEngine;

namespace Priralin
{
    /// <summary>
    /// The dictionary is public and may be shared: ParseString with addTo writes straight into it.
    /// </summary>
    public class ConfigFileContents
    {
        public System.Collections.Generic.Dictionary<string, string> dictionary;


        public ConfigFileContents(System.Collections.Generic.Dictionary<string, string> d)
        {
            this.dictionary = d;
        }


        public bool ContainsKey(string key)
        {
            // A null key or null dictionary counts as missing, so every getter then returns its
            // default.
            return key != null && dictionary != null && dictionary.ContainsKey(key);
        }


        public int GetInt(string key, int defaultValue = 0)
        {
            int toReturn = defaultValue;

            if(ContainsKey(key))
            {
                // TryParse sets the out value to 0 on failure, so the default has to be restored
                // explicitly.
                if(!int.TryParse(dictionary[key], out toReturn)) toReturn = defaultValue;
            }

            return toReturn;
        }


        public float GetFloat(string key, float defaultValue = 0)
        {
            float toReturn = defaultValue;

            if(ContainsKey(key))
            {
                if(!float.TryParse(dictionary[key], out toReturn)) toReturn = defaultValue;
            }

            return toReturn;
        }


        /// <summary>
        /// Example: GetFloat_Override("speed", 2) reads "speed_2" if present, otherwise "speed". If
        /// "speed_2" exists but does not parse, the default is returned and "speed" is not tried.
        /// </summary>
        public float GetFloat_Override(string key, int over, float defaultValue = 0)
        {
            float toReturn = defaultValue;
            string indexedKey = key + "_" + over;
            
            if(ContainsKey(indexedKey))
            {
                if(!float.TryParse(dictionary[indexedKey], out toReturn)) toReturn = defaultValue;
            }
            else if(ContainsKey(key))
            {
                if(!float.TryParse(dictionary[key], out toReturn)) toReturn = defaultValue;
            }
            
            return toReturn;
        }
        
        
        public int GetInt_Override(string key, int over, int defaultValue = 0)
        {
            int toReturn = defaultValue;
            string indexedKey = key + "_" + over;

            if(ContainsKey(indexedKey))
            {
                if(!int.TryParse(dictionary[indexedKey], out toReturn)) toReturn = defaultValue;
            }
            else if(ContainsKey(key))
            {
                if(!int.TryParse(dictionary[key], out toReturn)) toReturn = defaultValue;
            }
            
            return toReturn;
        }


        /// <summary>
        /// Missing keys give "" rather than null unless the caller passes another default.
        /// </summary>
        public string GetString(string key, string defaultValue = "")
        {
            string toReturn = defaultValue;

            if(ContainsKey(key))
            {
                toReturn = dictionary[key];
            }
            
            return toReturn;
        }


        public Color GetColor(string key, Color defaultColor)
        {
            if(ContainsKey(key))
            {
                // Channels are 0 to 255, separated by commas: "255,128,0" gives roughly (1, 0.5,
                // 0, 1), with alpha taken as 255 when omitted. Pieces after the fourth are
                // ignored.
                string[] pieces = GetString(key).Split(new char[] { ',' });
                
                if(pieces.Length >= 3)
                {
                    float r, g, b, a=255f;
                    
                    // >= 3 pieces: rgb values, 3rd value
                    if(float.TryParse(pieces[0], out r) && float.TryParse(pieces[1], out g) && float.TryParse(pieces[2], out b))
                    {
                        // 4th piece if present
                        if(pieces.Length == 3 || float.TryParse(pieces[3], out a))
                        {
                            return new Color(r/255f, g/255f, b/255f, a/255f);
                        }
                    }
                }


                // Reached when there are fewer than three pieces or any piece does not parse; the
                // default colour is then returned.
                Debug.LogError("Invalid color: " + GetString(key));
                    
            }

            return defaultColor;
        }


        // Goes up from 0 indexed name until they hit a blank spot in dictionary
        public int CountItems(string name)
        {
            // CountItems("level") counts "level0", "level1" and so on, with no separator. It stops
            // at the first missing index, so a gap ends the count.
            int count = 0;
            while(ContainsKey(name + count))
            {
                count++;
            }
            return count;
        }
    }

















    public class ConfigFileParser
    {
        static void ParseLine(string line, System.Collections.Generic.Dictionary<string, string> dict)
        {
            line = line.Trim();
            string key = string.Empty;
            string value = string.Empty;
            int i = 0;
            

            // A '$' as the first non-blank character marks the whole line as a comment.
            if(line.Length == 0 || line[0] == '$')
            {
                return;
            }
            

            // Example: "speed 5" stops at the space, i=5, so the key is "speed". A line with no
            // whitespace, such as "flag", stops at the last character, leaves i at Length-1 and
            // gets no value, so nothing is stored.
            for(i = 0; i < line.Length; i++)
            {
                if(line[i] == ' ' || line[i] == '\t' || i == line.Length-1)
                {
                    key = line.Substring(0, i);
                    break;
                }
            }



            // Save off value if we found the end of the key
            //  (as opposed to hitting the end of the string)
            if(i < line.Length-1)
            {
                // The value keeps its leading whitespace here; the Trim below removes it.
                value = line.Substring(i, line.Length - i);
            }
            


            // Scan for '$' which is a comment, so delete it and everything following
            if(value.Length > 0)
            {
                // Truncates at the first '$': " 5 $ note" becomes " 5 ", and the shorter string
                // ends the loop.
                for(int k = 0; k < value.Length; k++)
                {
                    if(value[k] == '$')
                    {
                        value = value.Substring(0, k);
                    }
                }

                value = value.Trim();
            
                // The length check happens before comment removal, so "key $note" stores an empty
                // string for key rather than skipping it.
                dict[key] = value;
            }
        }
        
        
        public static Priralin.ConfigFileContents ParseString(string text, ConfigFileContents addTo=null)
        {
            System.Collections.Generic.Dictionary<string, string> dict = null;
            if(addTo != null)
            {
                dict = addTo.dictionary;
            }
            else
            {
                dict = new System.Collections.Generic.Dictionary<string, string>();
            }


            if(text != null)
            {                          
                int startI = 0;
                int i = 0;

                for(i = 0; i < text.Length; i++)
                {
                    // Each piece includes its terminating character, and the last piece ends at
                    // the final character even without a newline. With "\r\n" endings, the "\n"
                    // forms a piece of its own, which is empty after trimming and is skipped.
                    if(text[i] == '\n' || text[i] == '\r' || i == text.Length-1)
                    {
                        string s = text.Substring(startI, i-startI+1);
                        ParseLine(s, dict);
                        
                        startI = i+1;
                    }
                }
            }
            
            // With addTo, the lines were added to its dictionary in place, and that same instance
            // is returned.
            if(addTo != null)
                return addTo;
            return new ConfigFileContents(dict);
        }
        
        public static Priralin.ConfigFileContents ParseTextAsset(TextAsset asset, ConfigFileContents addTo=null)
        {
            string text = null;
            
            if(asset != null)
            {
                text = asset.text;
            }
            
            return ParseString(text, addTo);
        }
        
        public static Priralin.ConfigFileContents ParseTextResource(string resourcePath, ConfigFileContents addTo=null)
        {
            // A missing resource gives a null asset, which yields an empty result or leaves addTo
            // unchanged.
            TextAsset asset = Resources.Load(resourcePath) as TextAsset;
            return ParseTextAsset(asset, addTo);
        }
    }
}
