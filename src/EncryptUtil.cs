/*
 * Symmetric byte-array ciphers: DES, whose helpers return the input unchanged on any failure, and
 * AES in ECB mode with PKCS7 padding, whose errors propagate. GZipUtil uses the AES pair for saved
 * text.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

class EncryptUtil
{
    #region des
    /* DES加密 */
    #region  串DES加密  

    public static byte[] DesEncrypt(byte[] data, string key)
    {
        try
        {
            // The key's UTF-16 bytes serve as both key and IV, so a key of four ordinary
            // characters gives the 8 bytes DES requires; other lengths throw and fall to the
            // catch.
            byte[] keys = Encoding.Unicode.GetBytes(key);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, des.CreateEncryptor(keys, keys), CryptoStreamMode.Write);
            cStream.Write(data, 0, data.Length);
            cStream.FlushFinalBlock();
            byte[] encryptByte = mStream.ToArray();
            cStream.Close();
            mStream.Close();
            return encryptByte;
        }
        catch
        {
            return data;
        }
    }
    public static byte[] DesDecrypt(byte[] data, string key)
    {
        try
        {
            byte[] keys = Encoding.Unicode.GetBytes(key);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, des.CreateDecryptor(keys, keys), CryptoStreamMode.Write);
            cStream.Write(data, 0, data.Length);
            cStream.FlushFinalBlock();
            byte[] decryptByte = mStream.ToArray();
            cStream.Close();
            mStream.Close();
            return decryptByte;
        }
        catch
        {
            return data;
        }
    }
    #endregion
    #endregion

    public static byte[] AesEncrypt(byte[] data, string key) 
    {
        RijndaelManaged rDel = new RijndaelManaged();
        // The UTF-8 key must be 16, 24 or 32 bytes long; other lengths throw.
        rDel.Key = Encoding.UTF8.GetBytes(key); 
        rDel.Mode = CipherMode.ECB; 
        rDel.Padding = PaddingMode.PKCS7;

        ICryptoTransform cTransform = rDel.CreateEncryptor();
        // PKCS7 always pads to the next 16-byte block, so 20 bytes encrypt to 32 and exactly 16
        // bytes also to 32.
        return cTransform.TransformFinalBlock(data, 0, data.Length);
    }

    public static byte[] AesDecrypt(byte[] data, string key)
    {
        RijndaelManaged rDel = new RijndaelManaged();
        rDel.Key = Encoding.UTF8.GetBytes(key);
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        var cTransform = rDel.CreateDecryptor();
        // Data whose length is not a multiple of 16 throws here.
        return cTransform.TransformFinalBlock(data, 0, data.Length);
    }
}
