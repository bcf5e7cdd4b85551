/*
 * Describes a remote file by path, revision and type, and formats them as one line for logging.
 */
using UnityEngine;

public class RemoteFile
{
    public string path;
    public int revision;
#pragma warning disable 0414
	public string type;
#pragma warning restore 0414

    public override string ToString()
    {
        return "path=" + path + " revision=" + revision + " type=" + type;
    }
}
