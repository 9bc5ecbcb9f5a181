/*
 * Hashes a string with MD5 and returns its 32-character lowercase hex digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;
public class MD5
{
    public static string encrypt(string Text)
    {
        // The bytes come from Encoding.Default, so non-ASCII text hashes according to that
        // encoding.
        byte[] data = System.Text.Encoding.Default.GetBytes(Text);
        try
        {
            byte[] md5data = new MD5CryptoServiceProvider().ComputeHash(data);
            string str = "";
            for (int i = 0; i < md5data.Length; i++)
            {
                // "X" prints values below 16 as one digit, so a zero is prefixed to keep two
                // characters per byte; for example, 0x0A becomes "0A" and then "0a".
                if (md5data[i] < 16)
                {
                    str = str + "0" + md5data[i].ToString("X");
                }
                else
                {
                    str = str + md5data[i].ToString("X");
                }

            }
            return str.ToLower();
        }
        catch
        {
            throw;
        }

    }
}
