using System;

using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Static helper that encrypts and decrypts whole text files with AES. The key and IV are the UTF-8
/// bytes of the two constants below, and every method uses the same pair. Changing either constant
/// makes every file encrypted with the old pair unreadable.
/// </summary>
public static class Encryption
{
    // llave de encriptacion
    private const string key_seed = "AES_KEY_PLACEHOLDER_32_CHARS____";
    // semilla del vector de inicializacion
    private const string IV_seed = "IV_PLACEHOLDER16";

    /// <summary>
    /// Returns false and logs on any failure instead of throwing. An empty input file is rejected
    /// by EncryptStringToBytes_Aes, so it also gives false and writes no output file.
    /// </summary>
    public static bool CreateEncryptedFile(string plain_file, string encrypted_file)
    {
        try
        {
            // encripta el archivo plano (plain_file) y lo guardo en el archivo encrypted_file
            byte[] Key = Encoding.UTF8.GetBytes(key_seed);
            byte[] IV = Encoding.UTF8.GetBytes(IV_seed);

            // texto de entrada
            string plaintext = File.ReadAllText(plain_file);

            // encripta el texto de entrada
            byte[] encrypted = EncryptStringToBytes_Aes(plaintext, Key, IV);

            File.WriteAllBytes(encrypted_file, encrypted);
        }

        catch (Exception e)
        {
            SMKDebug.LogError(e.Message);

            return false;
        }

        return true;
    }

    /// <summary>
    /// The parameter order matches CreateEncryptedFile, so plain_file is the output here and
    /// encrypted_file is the input. A wrong key or corrupted data ends up in the catch and returns
    /// false.
    /// </summary>
    public static bool CreateUnencryptedFile(string plain_file, string encrypted_file)
    {
        try
        {
            // decripta el archivo encriptado (encrypted_file) y lo guardo en el archivo plain_file
            byte[] Key = Encoding.UTF8.GetBytes(key_seed);
            byte[] IV = Encoding.UTF8.GetBytes(IV_seed);

            string roundtrip = DecryptStringFromBytes_Aes(File.ReadAllBytes(encrypted_file), Key, IV);

            File.WriteAllText(plain_file, roundtrip);
        }

        catch (Exception e)
        {
            SMKDebug.LogError(e.Message);

            return false;
        }

        return true;
    }

    public static string[] ReadEncryptedFile(string encrypted_file)
    {
        try
        {
            byte[] Key = Encoding.UTF8.GetBytes(key_seed);
            byte[] IV = Encoding.UTF8.GetBytes(IV_seed);

            string roundtrip = DecryptStringFromBytes_Aes(File.ReadAllBytes(encrypted_file), Key, IV);

            // Splits on '\n' only, so a file written with CRLF line endings keeps a trailing '\r'
            // on each line.
            return roundtrip.Split('\n');
        }

        catch (Exception e)
        {
            SMKDebug.LogError(e.Message);

            // Returns an empty array, never null, so callers can iterate without a null check.
            return new string[0];
        }
    }

    /// <summary>
    /// Unlike the methods above, this one lets exceptions propagate. FileReader relies on that to
    /// tell missing files from cryptographic failures.
    /// </summary>
    public static string ReadEncryptedFile_ToString(string encrypted_file)
    {
        byte[] Key = Encoding.UTF8.GetBytes(key_seed);
        byte[] IV = Encoding.UTF8.GetBytes(IV_seed);

        return DecryptStringFromBytes_Aes(File.ReadAllBytes(encrypted_file), Key, IV);
    }

    /// <summary>
    /// Uses AesManaged's default CBC mode and PKCS7 padding. The text is written with
    /// StreamWriter's default UTF-8 encoding, and the decryptor below must match all three.
    /// </summary>
    static byte[] EncryptStringToBytes_Aes(string plainText, byte[] Key, byte[] IV)
    {
        // Chequea argumentos
        if (plainText == null || plainText.Length <= 0)
            throw new ArgumentNullException("plainText");
        if (Key == null || Key.Length <= 0)
            throw new ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new ArgumentNullException("Key");
        byte[] encrypted;
        // Crea un objecto AES con la Key y el IV dados.
        using (AesManaged aesAlg = new AesManaged())
        {
            // The UTF-8 length of key_seed must be a valid AES key size (16, 24 or 32 bytes), and
            // IV_seed must give exactly 16 bytes. Otherwise these setters throw.
            aesAlg.Key = Key;
            aesAlg.IV = IV;

            // crea un encryptor para encriptar
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            // Creae los streams que se usaran para encriptar
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        //Escribe todos los datos al stream.
                        swEncrypt.Write(plainText);
                    }

                    // This must come after the StreamWriter is disposed. Disposing it flushes and
                    // closes the CryptoStream, which writes the final padded block, and reading
                    // any earlier would drop that block.
                    encrypted = msEncrypt.ToArray();
                }
            }

        }
        // regresa los datos encrypted
        return encrypted;
    }

    static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
    {
        // Chequea args
        if (cipherText == null || cipherText.Length <= 0)
            throw new ArgumentNullException("cipherText");
        if (Key == null || Key.Length <= 0)
            throw new ArgumentNullException("Key");
        if (IV == null || IV.Length <= 0)
            throw new ArgumentNullException("Key");

        // texto decriptado
        string plaintext = null;

        // crea un objecto AES con la Key y el IV
        using (AesManaged aesAlg = new AesManaged())
        {
            aesAlg.Key = Key;
            aesAlg.IV = IV;

            // crea un decryptor para desencriptar
            ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            // Creae los streams que se usaran para desencriptar
            using (MemoryStream msDecrypt = new MemoryStream(cipherText))
            {
                // Padding is checked when the last block is read. A wrong key, a wrong IV or
                // truncated data usually throws CryptographicException here.
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // lee los bytes de los streams encriptados y lo pone en un string
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }

        }
        // regresa el strinf con el texto decriptado
        return plaintext;
    }
}
