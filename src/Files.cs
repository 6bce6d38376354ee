/*
 * Saves and loads one line of text per file in a platform-dependent folder. Both the write and the
 * read method get the full path from pathForDocumentsFile, so on a given platform a file is read
 * back from where it was written.
 */
using System;
using System.IO;
using UnityEngine;

public class Files
{
    public Files()
    {
    }

    public void writeStringToFile(string str, string filename)
    {
        string path = pathForDocumentsFile(filename);
        // FileMode.Create truncates an existing file, so each write replaces the earlier contents.
        FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write);
        StreamWriter sw = new StreamWriter(file);
        sw.WriteLine(str);
        sw.Close();
        file.Close();
    }

    public string readStringFromFile(string filename)
    {
        string path = pathForDocumentsFile(filename);

        if (File.Exists(path))
        {
            FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(file);
            string str = null;
            // Only the first line is returned, without its terminator, so a newline-free string
            // reads back unchanged. An empty file yields null.
            str = sr.ReadLine();
            sr.Close();
            file.Close();
            return str;
        }
        else
        {
            // A missing file gives null rather than an exception.
            return (null);
        }
    }

    public string pathForDocumentsFile(string filename)
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Drops the last five characters of dataPath, then the last slash and what follows it,
            // and puts the file in a Documents folder there.
            string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
            path = path.Substring(0, path.LastIndexOf('/'));
            return Path.Combine(Path.Combine(path, "Documents"), filename);
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                string path = Application.persistentDataPath;
                // Uses the parent of persistentDataPath, not the folder itself.
                path = path.Substring(0, path.LastIndexOf('/'));
                return Path.Combine(path, filename);
            }
        }
        // For example, dataPath "/a/b/c" becomes "/a/b", so "st.dat" resolves to "/a/b/st.dat".
        string path2 = Application.dataPath;
        path2 = path2.Substring(0, path2.LastIndexOf('/'));
        return Path.Combine(path2, filename);
    }
}
