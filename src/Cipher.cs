/*
 * Encrypts and decrypts strings with a passphrase read from ServerManager.Me: each call derives a
 * 32-byte key with Rfc2898DeriveBytes (1000 iterations) from a fresh random 32-byte salt and runs
 * Rijndael in CBC mode with PKCS7 padding and a 256-bit block. Encrypt outputs Base64 of salt,
 * then IV, then ciphertext, and Decrypt splits that same layout apart, so both sides must share
 * the passphrase and constants.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public static class Cipher
{
    /// <summary>
    /// Serves as both key size and Rijndael block size, so the IV is 32 bytes too; Keysize / 8
    /// gives the 32-byte lengths used for slicing.
    /// </summary>
    private const int Keysize = 256;
    private const int DerivationIterations = 1000;

    public static string Encrypt(string plainText)
    {
        var passPhrase = ServerManager.Me.CipherPassword;

        var saltStringBytes = Generate256BitsOfRandomEntropy();
        var ivStringBytes = Generate256BitsOfRandomEntropy();
        var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations);
        var keyBytes = password.GetBytes(Keysize / 8);
        using (var symmetricKey = new RijndaelManaged())
        {
            symmetricKey.BlockSize = Keysize;
            symmetricKey.Mode = CipherMode.CBC;
            symmetricKey.Padding = PaddingMode.PKCS7;
            using (var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivStringBytes))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        cryptoStream.FlushFinalBlock();
                        // Resulting layout: bytes 0 to 31 are the salt, 32 to 63 the IV, then the
                        // ciphertext; an empty plaintext still yields one 32-byte padding block,
                        // 96 bytes in all, or 128 Base64 characters.
                        var cipherTextBytes = saltStringBytes;
                        cipherTextBytes = cipherTextBytes.Concat(ivStringBytes).ToArray();
                        cipherTextBytes = cipherTextBytes.Concat(memoryStream.ToArray()).ToArray();

                        memoryStream.Close();
                        cryptoStream.Close();
                        return Convert.ToBase64String(cipherTextBytes);
                    }
                }
            }
        }
    }

    public static string Decrypt(string cipherText)
    {
        var passPhrase = ServerManager.Me.CipherPassword;

        var cipherTextBytesWithSaltAndIv = Convert.FromBase64String(cipherText);
        // Splits at the fixed offsets 32 and 64 that match the layout Encrypt writes.
        var saltStringBytes = cipherTextBytesWithSaltAndIv.Take(Keysize / 8).ToArray();
        var ivStringBytes = cipherTextBytesWithSaltAndIv.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
        var cipherTextBytes = cipherTextBytesWithSaltAndIv.Skip((Keysize / 8) * 2).Take(cipherTextBytesWithSaltAndIv.Length - ((Keysize / 8) * 2)).ToArray();
        var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations);
        var keyBytes = password.GetBytes(Keysize / 8);
        using var symmetricKey = new RijndaelManaged();
        symmetricKey.BlockSize = Keysize;
        symmetricKey.Mode = CipherMode.CBC;
        symmetricKey.Padding = PaddingMode.PKCS7;
        using var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes);
        using var memoryStream = new MemoryStream(cipherTextBytes);
        using var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
        // Sized to the ciphertext, which is at least as long as the plaintext, and only the byte
        // count that Read reports is decoded.
        var plainTextBytes = new byte[cipherTextBytes.Length];
        var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
        memoryStream.Close();
        cryptoStream.Close();
        return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
    }

    private static byte[] Generate256BitsOfRandomEntropy()
    {
        // Used for both the salt and the IV, each 32 bytes.
        var randomBytes = new byte[32];
        using var rngCsp = new RNGCryptoServiceProvider();
        rngCsp.GetBytes(randomBytes);
        return randomBytes;
    }
}
