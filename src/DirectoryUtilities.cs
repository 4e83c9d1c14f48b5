/*
 * Sums the byte sizes of all files under a directory tree, skipping every path that contains .svn
 * in any letter case. It caches the last successful total in a static field, which is returned
 * when enumeration or a file read throws.
 */
using System;
using System.IO;
using UnityEngine;

public class DirectoryUtilities
{
    public static bool DirCopied = false;
    private static Int64 LastFileSize = -1;

    public DirectoryUtilities()
	{
	}

    /// <summary>
    /// Gets the directory Size.
    /// </summary>
    /// <param name="parentDir">Parent directory.</param>
    /// <returns>the size in bytes.</returns>
    public static Int64 GetDirectorySize(string parentDir)
    {
        if (string.IsNullOrEmpty(parentDir) || !Directory.Exists(parentDir))
            return 0;
        try
        {
            Int64 actualFileSize = 0;
            string[] dirFiles = Directory.GetFiles(parentDir, "*.*", SearchOption.AllDirectories);
            foreach (var filePath in dirFiles)
            {
                if (string.IsNullOrEmpty(filePath) || filePath.ToLower().Contains(".svn") || !File.Exists(filePath))
                    continue;
                
                FileInfo fileInfo = new FileInfo(filePath);
                actualFileSize += fileInfo.Length;
            }
            LastFileSize = actualFileSize;
            return actualFileSize;
        }
        catch (Exception ex)
        {
            SMKDebug.LogError(ex.ToString());
            // Before any call has succeeded this returns -1, the field's initial value; afterwards
            // it returns the previous total, whichever directory that total came from.
            return LastFileSize;
        }
    }
}
