/*
 * Reads, writes and creates text files as UTF-8, logging read and write failures with
 * Debug.LogError instead of throwing them.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class FileUtil : MonoBehaviour
{

    /// <summary>
    /// 文件是否存在
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static bool FileExists(string path)
    {
        FileInfo fileInfo = new FileInfo(path);
        return fileInfo.Exists;
    }

    /// <summary>
    /// 读取文件
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string FileRead(string path)
    {
        string data = string.Empty;
        FileInfo fileInfo = new FileInfo(path);
        // A missing file returns the same empty string as an empty file, so callers cannot tell
        // the two apart.
        if (!fileInfo.Exists)
        {
            return string.Empty;
        }
        try
        {
            // Only IOException is caught below, so an access denial (UnauthorizedAccessException)
            // still propagates to the caller.
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fileStream, Encoding.UTF8);

            //返回读取结果
            data = sr.ReadToEnd();
            //关闭文件流
            sr.Close();
            fileStream.Close();
        }
        catch (IOException e)
        {
            Debug.LogError("读取失败: " + e.Message);
        }
        return data;
    }

    internal static void CreateFile(string filename)
    {
        System.IO.FileInfo fi = new System.IO.FileInfo(filename);
        // Create returns an open FileStream, which is closed at once so the file is not left held
        // open; an existing file is truncated to zero length.
        fi.Create().Close();
    }

    /// <summary>
    /// 向文件中写入数据
    /// </summary>
    /// <param name="path"></param>
    /// <param name="data"></param>
    public static void FileWrite(string path, string data)
    {
        try
        {
            // FileMode.Create truncates any existing content before writing.
            FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
            StreamWriter wr = new StreamWriter(fileStream, Encoding.UTF8);
            // WriteLine appends a line terminator, so reading the file back gives the data plus a
            // trailing newline.
            wr.WriteLine(data);
            //关闭文件流
            wr.Close();
            fileStream.Close();
        }
        catch (Exception ex)
        {
            Debug.LogError("文件写入失败：" + ex.Message);
        }
    }
}
