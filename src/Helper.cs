/*
 * Converts objects to bytes and back with BinaryFormatter, and encrypts or decrypts bytes with
 * AES-CBC under a 32-byte key that is the SHA-256 hash of the key string. Encrypt puts a newly
 * generated IV ahead of the cipher text and Decrypt reads it from there, so Decrypt expects
 * Encrypt's layout and the same key string.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

public static class Helper {

    //----------------------------------------------------------------------------------------------------
    public static byte[] SerializeToByteArray(Object _obj) {
        BinaryFormatter bf = new BinaryFormatter();
        using(MemoryStream ms = new MemoryStream()) {
            // Throws SerializationException when any object in the graph lacks [Serializable].
            bf.Serialize(ms, _obj);
            return ms.ToArray();
        }
    }

    //----------------------------------------------------------------------------------------------------
    public static T Deserialize<T>(byte[] _bytes) {
        BinaryFormatter bf = new BinaryFormatter();
        using(MemoryStream ms = new MemoryStream(_bytes)) {
            // The cast throws InvalidCastException when the bytes hold another type than T.
            return (T)bf.Deserialize(ms);
        }
    }

    //----------------------------------------------------------------------------------------------------
    // AES with a key derived from _key; a fresh IV stands in front of the cipher text
    public static byte[] Encrypt(byte[] _bytes, String _key) {
        using(Aes aes = create_aes(_key)) {
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(_bytes, aes.IV);
            byte[] result = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(result, 0);
            cipher.CopyTo(result, aes.IV.Length);
            return result;
        }
    }

    //----------------------------------------------------------------------------------------------------
    public static byte[] Decrypt(byte[] _bytes, String _key) {
        using(Aes aes = create_aes(_key)) {
            Int32 ivLength = aes.BlockSize / 8;
            // The block size is 128 bits, so the first 16 bytes are taken as the IV and input
            // shorter than that throws. A wrong key string usually fails the padding check with a
            // CryptographicException.
            return aes.DecryptCbc(new ReadOnlySpan<byte>(_bytes, ivLength, _bytes.Length - ivLength), new ReadOnlySpan<byte>(_bytes, 0, ivLength));
        }
    }

    //----------------------------------------------------------------------------------------------------
    private static Aes create_aes(String _key) {
        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(_key));
        return aes;
    }
}
