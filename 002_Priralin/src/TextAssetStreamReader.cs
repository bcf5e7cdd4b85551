using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// TextAssetStreamReader inherits from System.IO.StreamReader.
/// Instead of taking a string as an input, it can take a
/// TextAsset as its input.
/// </summary>
public class TextAssetStreamReader : StreamReader
{
	/// <summary>
	/// Creates a StreamReader from a Unity3D TextAsset.
	/// </summary>
	/// <param name="stream">The TextAsset to be read.</param>
	private TextAssetStreamReader (Stream stream) : base (stream)
	{
	}

	/// <summary>
	/// Opens an input stream pointed at a Unity3D TextAsset that is already
	/// in memory. Due to the nature of Unity3D TextAssets this will probably
	/// be at a non-zero offset in the file.
	/// </summary>
	/// <param name="textAsset">A Unity3D TextAsset containing text.</param>
	/// <returns>A TextAssetStreamReader that can get the stream of characters from the TextAsset.</returns>
	public static TextAssetStreamReader Create (TextAsset textAsset)
	{
		// Verify that we got a valid TextAsset pointer
		if (textAsset == null)
		{
			Debug.Log("TextAsset is null");
			return null;
		}
		
		// Open a stream to the bytes in the file
		Stream stream = new MemoryStream (textAsset.bytes);
		if (stream == null)
		{
			Debug.Log("Error creating MemoryStream from text: " + textAsset.text);
			return null;
		}
		// If we've gotten this far, we're good.
		return new TextAssetStreamReader (stream);
	}
	
	/// <summary>
	/// Loads a Unity3D TextAsset from the resources and opens an input
	/// stream pointed at it.
	/// </summary>
	/// <param name="textAssetPath">The resource path of a Unity3D TextAsset containing text.</param>
	/// <returns>A TextAssetStreamReader that can get the stream of characters from the TextAsset.</returns>
	public static TextAssetStreamReader Create (string textAssetPath)
	{
		// Load textAssetPath as a TextAsset object
		TextAsset textAsset = Resources.Load(textAssetPath) as TextAsset;
		if (textAsset == null)
		{
			Debug.LogError("Failed loading TextAsset: " + textAssetPath);
			return null;
		}
		
		// Create a reader with given TextAsset
		TextAssetStreamReader reader = Create(textAsset);
		
		// Unload the TextAsset from memory
		Resources.UnloadAsset(textAsset);
		
		return reader;
	}
}
