using System;
using System.Security.Cryptography;
using System.Text;

namespace SyvoNo.Triglav
{
  // AES-256 (Rijndael with a 128-bit block, CBC, PKCS7) for Gatekeeper's saves.
  // Strings in, strings out: the cipher is Base64 so that it can sit in PlayerPrefs and in a form field.
  public static class RijndaelDataConverter
  {
    public static string EncryptAES256(string key, string iv, string text)
    {
      using (var aes = createAes(key, iv))
      using (var encryptor = aes.CreateEncryptor())
      {
        byte[] plain = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
      }
    }

    public static string DecryptAES256(string key, string iv, string cipher)
    {
      using (var aes = createAes(key, iv))
      using (var decryptor = aes.CreateDecryptor())
      {
        byte[] enc = Convert.FromBase64String(cipher);
        return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(enc, 0, enc.Length));
      }
    }

    // the same seed gives the same IV: hex text of the seed's SHA-256, cut to length chars (16 chars = 16 bytes)
    public static string makeIV(string seed, int length)
    {
      using (var sha = SHA256.Create())
      {
        byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(seed));
        return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant().Substring(0, length);
      }
    }

    // a key of any length becomes the 32 bytes of AES-256 through SHA-256
    private static Aes createAes(string key, string iv)
    {
      var aes = Aes.Create();
      aes.KeySize = 256;
      aes.BlockSize = 128;
      aes.Mode = CipherMode.CBC;
      aes.Padding = PaddingMode.PKCS7;
      using (var sha = SHA256.Create())
      {
        aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
      }
      aes.IV = Encoding.UTF8.GetBytes(iv);
      return aes;
    }
  }
}
