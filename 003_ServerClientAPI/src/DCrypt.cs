/*
 * String encryption with AES (Rijndael with 128-bit blocks): Encrypt turns UTF-8 text into Base64
 * ciphertext and Decrypt reverses it, both defaulting to the AesKey constant. The two methods must
 * agree on key, ECB mode and zero padding, so a change to one setting has to be made in both.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DCrypt
{
    private const string AesKey = "REPLACE_KEY_16B!";

    #region OLD!
    /// <summary>
    /// Encrypt
    /// </summary>
    /// <param name="text"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string Encrypt(string text, string key = AesKey)
    {
        var rijndael = new RijndaelManaged();
        rijndael.BlockSize = 128;
        rijndael.KeySize = 128;
        rijndael.Padding = PaddingMode.Zeros;
        rijndael.Mode = CipherMode.ECB;
        // The key is the UTF-8 bytes of the key string, so it should encode to 16 bytes for this
        // 128-bit setup.
        rijndael.Key = Encoding.UTF8.GetBytes(key);

        var encryptor = rijndael.CreateEncryptor();
        var encryptedStream = new MemoryStream();
        var csEncrypt = new CryptoStream(encryptedStream, encryptor, CryptoStreamMode.Write);
        // Zero padding fills the last block, so 5 bytes of text become 16 bytes of ciphertext and
        // 24 Base64 characters.
        var bytesPlain = Encoding.UTF8.GetBytes(text);
        csEncrypt.Write(bytesPlain, 0, bytesPlain.Length);
        csEncrypt.FlushFinalBlock();
        var encrypted = encryptedStream.ToArray();

        return System.Convert.ToBase64String(encrypted);
    }

    /// <summary>
    /// Decrypt
    /// </summary>
    /// <param name="cryptText"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string Decrypt(string cryptText, string key = AesKey)
    {
        var rijndael = new RijndaelManaged();
        rijndael.BlockSize = 128;
        rijndael.KeySize = 128;
        rijndael.Padding = PaddingMode.Zeros;
        rijndael.Mode = CipherMode.ECB;
        rijndael.Key = Encoding.UTF8.GetBytes(key);

        var decryptor = rijndael.CreateDecryptor();
        var encryptedBytes = System.Convert.FromBase64String(cryptText);
        var bytes = new byte[encryptedBytes.Length];
        var encryptedStream = new MemoryStream(encryptedBytes);
        var csDecrypt = new CryptoStream(encryptedStream, decryptor, CryptoStreamMode.Read);
        csDecrypt.Read(bytes, 0, bytes.Length);

        return Encoding.UTF8.GetString(bytes);
    }
    #endregion
}
