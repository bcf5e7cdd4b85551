/*
 * Caches downloaded text and images in PlayerPrefs under path-based keys, with a revision number
 * per entry, and reads them back. When nothing is stored, it falls back to assets bundled in
 * Resources. Textures are stored as Base64 PNG, with width and height in side keys ending "_w" and
 * "_h". The save methods and GetLocalFileRevision strip a .txt/.jpg/.png extension before building
 * keys, but the load methods use the path as given. Callers must therefore pass extensionless
 * paths to LoadText and LoadTexture to find saved entries.
 */
using UnityEngine;
using System;

public class Content
{
    /// <summary>
    /// Returns the locally cached file revision, 0 if the file is not cached
    /// </summary>
    /// <returns>The local file revision.</returns>
    /// <param name="path">Path.</param>
    public static int GetLocalFileRevision(string path)
    {
        // Strip off extension if it is present
        path = StripExtension(path);
        
        // Append "_revision" to the key
        string revKey = path + "_revision";
        
        // Never-saved paths report revision 0, so any positive remote revision counts as newer.
        if(!PlayerPrefs.HasKey(revKey))
        {
            return 0;
        }
        
        return PlayerPrefs.GetInt(revKey);
    }
    
    
    /// <summary>
    /// Removes only these three four-character extensions: "icons/logo.png" becomes "icons/logo",
    /// while "photo.jpeg" is left as it is.
    /// </summary>
    static string StripExtension(string path)
    {
        // Strip off extension if it is present
        if(path.EndsWith(".txt") || path.EndsWith(".jpg") || path.EndsWith(".png"))
        {
            path = path.Substring(0, path.Length - 4);
        }
        
        return path;
    }

    public static bool SaveTexture(Texture2D texture, string path, int revision)
    {
        path = StripExtension(path);
        
        if(texture == null)
        {
            Middleware.LogError("texture is null!");
            return false;
        }
        
        // Always stored as PNG, so a .jpg source is re-encoded.
        byte[] bytes = texture.EncodeToPNG();
        string encoded = Convert.ToBase64String(bytes);
        PlayerPrefs.SetString(path, encoded);

        
        
        // Reads the value back to confirm it was stored. The size and revision keys are written
        // only after this check passes, so a failed store does not advance the revision.
        if(PlayerPrefs.HasKey(path) == false || PlayerPrefs.GetString(path).CompareTo(encoded) != 0)
        {
            Middleware.LogError("Failed storing texture: " + path);
            return false;
        }
        
        PlayerPrefs.SetInt(path + "_w", texture.width);
        PlayerPrefs.SetInt(path + "_h", texture.height);
        PlayerPrefs.SetInt(path + "_revision", revision);
        
        Middleware.Log("Saved texture " + path);
        return true;
    }
    
    
    public static bool SaveText(string text, string path, int revision)
    {
        path = StripExtension(path);
        
        if(text == null)
        {
            Middleware.LogError("text is null!");
            return false;
        }
        
        PlayerPrefs.SetString(path, text);
        
        // Same read-back check as for textures; the revision is written only when the text was
        // stored intact.
        if(PlayerPrefs.HasKey(path) == false || PlayerPrefs.GetString(path).CompareTo(text) != 0)
        {
            Middleware.LogError("Failed storing text: " + path);
            return false;
        }
        
        PlayerPrefs.SetInt (path + "_revision", revision);
        
        Middleware.Log("Saved text " + path);
        return true;
    }
    
    
    public static Texture2D LoadTexture(string path)
    {
        if(path == null || path.Length == 0)
        {
            return null;
        }
        
        
        if(PlayerPrefs.HasKey(path))
        {
            string encoded = PlayerPrefs.GetString(path);
            
            if(encoded != null && encoded.Length > 0)
            {
                // Find width and height
                int width = PlayerPrefs.GetInt(path + "_w");
                int height = PlayerPrefs.GetInt(path + "_h");
                
                byte[] data = System.Convert.FromBase64String(encoded);
                // The stored size is only the starting size; LoadImage resizes the texture to the
                // decoded PNG.
                Texture2D texture = new Texture2D(width, height);
                texture.LoadImage(data);
                return texture;
            }
            else
            {
                // An empty stored string falls through to the Resources copy.
                Middleware.LogError("Invalid locally stored texture: " + path);
            }
        }
        
        // Otherwise load from resources
        return Resources.Load(path) as Texture2D;
    }
    
    
    public static string LoadText(string path)
    {
        if(path == null || path.Length == 0)
        {
            return null;
        }
        

        // Stored text takes precedence over the bundled asset, even when it is empty.
        if(PlayerPrefs.HasKey(path))
        {
            return PlayerPrefs.GetString(path);
        }
        

        // Otherwise load from resources
        TextAsset asset = Resources.Load(path) as TextAsset;
        
        if(asset != null)
        {
            return asset.text;
        }
        
        Middleware.LogError("Unable to load TextAsset: " + path);
        return null;
    }
}
