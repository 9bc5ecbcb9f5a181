/*
 * Reads and writes key=value text files through a Hashtable. Load parses a file into a table and
 * Save writes a table back. test and Main run them once against a fixed path, appending a
 * timestamp entry and printing the result.
 */
using System;
using System.Collections;
using System.IO;

public class Properties
{
    /// <summary>
    /// 从文件读取
    /// </summary>
    /// <param name="file">文件全路径</param>
    public static Hashtable Load(string file)
    {
        Hashtable table = new Hashtable(16);
        string text = null;

        // A missing or unreadable file yields null rather than an empty table.
        try { text = File.ReadAllText(file, System.Text.Encoding.UTF8); }
        catch (Exception) { return null; }

        // The text is split on '\n', so a '\r' left over from CRLF line endings is removed by the
        // later Trim.
        string[] lines = text.Split('\x000A');
        string[] pair = null;
        foreach (string line in lines)
        {
            if (line.Trim().Length != 0)
            {
                // Splitting on '=' means a line such as "a=b=c" gives three parts and is silently
                // skipped; a repeated key overwrites its earlier value.
                pair = line.Split('\x003D');
                if (pair.Length == 1) { table[pair[0].Trim()] = ""; }
                else if (pair.Length == 2) { table[pair[0].Trim()] = pair[1].Trim(); }
            }
        }

        return table;
    }

    /// <summary>
    /// 保存到文件
    /// </summary>
    /// <param name="file">文件全路径</param>
    /// <param name="ht">要保存的内容</param>
    public static bool Save(string file, Hashtable ht)
    {
        // A null or empty table returns false without writing, so the existing file is left
        // untouched.
        if (ht == null || ht.Count == 0) { return false; }

        System.Text.StringBuilder text = new System.Text.StringBuilder(ht.Count * 12);
        // Entries come out in Hashtable enumeration order, not insertion order, and values are
        // written through their ToString.
        foreach (string key in ht.Keys) { text.Append(key).Append('\x003D').Append(ht[key]).Append(Environment.NewLine); }

        try { File.WriteAllText(file, text.ToString(), System.Text.Encoding.UTF8); return true; }
        catch (Exception) { return false; }
    }


    public static string test()
    {
        string file = @"D:\cfg.txt";
        if (!File.Exists(file)) { File.WriteAllText(file, ""); }

        Hashtable ht = Properties.Load(file);
        if (ht != null)
        {
            // The key index comes from the current count, so a table with 2 entries gains "Time2".
            ht["Time" + ht.Count] = DateTime.Now.ToString();
            Properties.Save(file, ht);
            System.Text.StringBuilder text = new System.Text.StringBuilder(ht.Count * 12);
            foreach (string key in ht.Keys) { text.Append(key).Append('\x003D').Append(ht[key]).Append(Environment.NewLine); }
            return text.ToString();
        }
        return "none";
    }

    public static void Main(string[] args)
    {
        Console.WriteLine(test());
    }
}
