using System;
using System.Security.Cryptography;
using System.Text;

public static class EncryptTool
{
    /// <summary>
    /// Salt of the promotion-code token: MD5(device id + time stamp + salt).
    /// </summary>
    public const string YiZheMD5Str = "abc-letters-zcode-2017";

    /// <summary>
    /// MD5 of the UTF-8 bytes, as 32 lower-case hex digits.
    /// </summary>
    public static string GetMD5String(string str)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(str)));
    }
}

public static class OtherTool
{
    /// <summary>
    /// Seconds since 1970-01-01 UTC.
    /// </summary>
    public static string GetTimeStamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
    }
}
