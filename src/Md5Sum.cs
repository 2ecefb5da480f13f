using System.Security.Cryptography;
using System.Text;

/// <summary>
/// MD5 of a string's UTF-8 bytes as 32 lower-case hex digits (the request sign).
/// </summary>
public static class Md5Sum
{
    public static string Encode(string text)
    {
        return Hex(MD5.HashData(Encoding.UTF8.GetBytes(text)));
    }

    internal static string Hex(byte[] hash)
    {
        StringBuilder sb = new StringBuilder();
        foreach (byte b in hash)
        {
            sb.Append(b.ToString("x2"));
        }
        return sb.ToString();
    }
}
