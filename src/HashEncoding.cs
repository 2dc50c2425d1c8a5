using System;
using System.Text;
using System.Security.Cryptography;

public class HashEncoding
{
    private const Int32 MAX_INT_LENGTH_IN_HEX = 8;

    /// <summary>
    /// Returns 64 uppercase hex characters, two per byte of the 32-byte SHA-256 digest.
    /// </summary>
    public static string CalculateHash(string input)
    {
        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Create a new instance of the SHA256 object.
        using (SHA256 sha256 = SHA256.Create())
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = sha256.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // X2 pads each byte to two digits, so 0x0A becomes "0A".
                sBuilder.Append(data[i].ToString("X2"));
            }
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    public static Int32 ConvertHashToInt(string hash)
    {
        // Keeps only the first 7 hex digits, so the result stays within 0 to 268435455 and is
        // never negative.
        if (hash.Length >= MAX_INT_LENGTH_IN_HEX)
            hash = hash.Substring(0, MAX_INT_LENGTH_IN_HEX - 1);

        // Throws on any character that is not hex.
        return Convert.ToInt32(hash, 16);
    }

    public static bool CompareHashes(string a, string b)
    {
        // Compares ordinally, so letter case matters: "ab" and "AB" differ.
        return StringComparer.Ordinal.Compare(a, b) == 0;
    }
}
