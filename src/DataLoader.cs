/*
 * Reads and writes single key/value settings in a properties file under the app's persistent data
 * folder, creating an empty file first when none exists. Each call loads the whole file again, and
 * setProp saves the whole table back.
 */
using System.Collections;
using UnityEngine;

public class DataLoader
{
    public static string datapath = Application.persistentDataPath;
    private static string proppath = datapath + "/system.properties";

    public static string getProp(string key)
    {
        if (!FileUtil.FileExists(proppath))
        {
            FileUtil.CreateFile(proppath);
        }
        Hashtable hs = Properties.Load(proppath);

        if (null == hs)
        {
            // A missing key and a file that could not be loaded both give null.
            return null;
        }

        if (hs[key] != null)
        {
            return hs[key].ToString();
        }
        return null;
    }

    public static void setProp(string key, string value)
    {
        if (!FileUtil.FileExists(proppath))
        {
            FileUtil.CreateFile(proppath);
        }
        Hashtable hs = Properties.Load(proppath);
        // Assigning through the indexer overwrites an existing value instead of throwing on a
        // duplicate key.
        hs[key] = value;
        Properties.Save(proppath, hs);
    }

}
