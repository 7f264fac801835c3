/*
 * Gzip helpers at three levels: byte arrays in memory, strings carried as Base64 with optional AES
 * from EncryptUtil, and files on disk compressed or expanded beside the originals. For strings,
 * Compress gets the text's bytes, gzips them, optionally encrypts them and Base64-encodes the
 * result. Decompress undoes those steps in reverse, so both sides need the same key or none. The
 * private XOR pair transforms an array in place with the class's key.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

class GZipUtil
{
    static string encryptKey = "ENCRYPTION_KEY_PLACEHOLDER";
    public static byte[] Compress(byte[] inputBytes)
    {
        using (var outStream = new MemoryStream())
        {
            // leaveOpen is true so the memory stream survives Close, which must come before
            // ToArray to flush the gzip footer into it.
            using (var gzipStream = new GZipStream(outStream, CompressionMode.Compress, true))
            {
                gzipStream.Write(inputBytes, 0, inputBytes.Length);
                gzipStream.Close();
                return outStream.ToArray();
            }
        }
    }

    public static byte[] Decompress(byte[] inputBytes)
    {

        using (var inputStream = new MemoryStream(inputBytes))
        {
            using (var outputStream = new MemoryStream())
            {
                using (var gzipStream = new GZipStream(inputStream, CompressionMode.Decompress))
                {
                    gzipStream.CopyTo(outputStream);
                    gzipStream.Close();
                    return outputStream.ToArray();
                }
            }
        }
    }

    public static string Compress(string input, string encryptKey = null)
    {
        // Decompress decodes with the same Encoding.Default, keeping the two directions matched.
        byte[] bytes = Compress(System.Text.Encoding.Default.GetBytes(input));
        if (encryptKey != null)
        {
            bytes = EncryptUtil.AesEncrypt(bytes, encryptKey);
        }

        return Convert.ToBase64String(bytes);
    }

    public static string Decompress(string input, string decryptKey = null)
    {
        byte[] bytes = Convert.FromBase64String(input);

        if (decryptKey != null)
        {
            bytes = EncryptUtil.AesDecrypt(bytes, decryptKey);
        }

        byte[] decompressed = Decompress(bytes);

        return System.Text.Encoding.Default.GetString(decompressed);
    }

    /// <summary>
    /// 加密方法
    /// 可以与Decrypt组合进行加解密
    /// </summary>
    /// <returns></returns>
    private static byte[] Encrypt(byte[] data)
    {
        byte[] bPass = System.Text.Encoding.Default.GetBytes(encryptKey);
        for (int i = 0; i < data.Length; i++)
        {
            // Each byte is XORed with the key byte at i modulo the key length, changing the
            // caller's array; XOR twice with the same key restores it, e.g. 0x41 ^ 0x20 = 0x61 and
            // back.
            data[i] ^= bPass[i % bPass.Length];
        }

        return data;
    }

    /// <summary>
    /// 解密方法
    /// </summary>
    /// <returns></returns>
    private static byte[] Decrypt(byte[] data)
    {
        byte[] bPass = System.Text.Encoding.Default.GetBytes(encryptKey);
        for (int i = 0; i < data.Length; i++)
        {
            data[i] ^= bPass[i % bPass.Length];
        }
        return data;
    }


    public static void Compress(DirectoryInfo dir)
    {
        //压缩文件
        foreach (var fileToCompress in dir.GetFiles())
        {
            // Only files directly in dir are handled; subfolders are not entered.
            Compress(fileToCompress);
        }
    }

    public static void Decompress(DirectoryInfo dir)
    {
        //解压文件
        foreach (var fileToDecompress in dir.GetFiles("*.gz"))
        {
            Decompress(fileToDecompress);
        }
    }

    public static void Compress(FileInfo fileToCompress)
    {
        using (FileStream originalFileStream = fileToCompress.OpenRead())
        {
            // Hidden files and files already ending in ".gz" are skipped; the others get a sibling
            // "name.gz", e.g. "a.txt" gives "a.txt.gz", and the original is kept.
            if ((File.GetAttributes(fileToCompress.FullName) &
                FileAttributes.Hidden) != FileAttributes.Hidden & fileToCompress.Extension != ".gz")
            {
                using (FileStream compressedFileStream = File.Create(fileToCompress.FullName + ".gz"))
                {
                    using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                    {
                        originalFileStream.CopyTo(compressionStream);
                    }
                }
            }
        }
    }

    public static void Decompress(FileInfo fileToDecompress)
    {
        using (FileStream originalFileStream = fileToDecompress.OpenRead())
        {
            string currentFileName = fileToDecompress.FullName;
            // Dropping the last extension maps "a.txt.gz" to "a.txt"; File.Create overwrites a
            // file already there.
            string newFileName = currentFileName.Remove(currentFileName.Length -
                fileToDecompress.Extension.Length);

            using (FileStream decompressedFileStream = File.Create(newFileName))
            {
                using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                {
                    decompressionStream.CopyTo(decompressedFileStream);
                }
            }
        }
    }
}
