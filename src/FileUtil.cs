/*
 * Saves and loads text under Application.persistentDataPath. A save can be written to a backup
 * first and then copied into place, and it can be stored as compressed, AES-encrypted Base64 via
 * GZipUtil. Paths are appended straight to the data path, so they should start with a separator.
 * Errors are caught and reported through an optional ResultDelegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

class FileUtil: Singleton<FileUtil>
{
    public bool IsFileExist(string filePath)
    {
        FileInfo fi = new FileInfo(Application.persistentDataPath + filePath);
        return fi.Exists;
    }
    public void SaveText(string filePath, string text, bool backUp = false, string encryptKey = null, OnlineModel.ResultDelegate resultDelegate = null)
    {
        string saveFilePath = Application.persistentDataPath + filePath;
        string writePath = saveFilePath;
        // With backUp the text goes to a ".bak" file first and is copied over the real path only
        // after the write succeeded, so a failed write leaves the old save untouched.
        if (backUp)
        {
            writePath += ".bak";
        }
        if (encryptKey != null)
        {
            // With a key both paths gain ".e", e.g. "/save" with backUp writes "/save.bak.e" and
            // then copies it to "/save.e".
            text = GZipUtil.Compress(text, encryptKey);
            saveFilePath += ".e";
            writePath += ".e";
        }
        try
        {
            Debug.Log("Save " + writePath);
            FileInfo writeFile = new FileInfo(writePath);
            if (!writeFile.Directory.Exists)
                writeFile.Directory.Create();
            using StreamWriter sw = writeFile.CreateText();
            // WriteLine appends a line break; LoadText returns it with the text, and Base64
            // decoding skips it as whitespace.
            sw.WriteLine(text);
            sw.Close();
            sw.Dispose();
            if (backUp)
                writeFile.CopyTo(saveFilePath, true);
            if (resultDelegate != null)
                resultDelegate(true, "");
        }
        catch (Exception err)
        {
            if (resultDelegate != null)
                resultDelegate(false, "保存游戏失败，请检查设备空间是否充足！" + err.Message);
        }
    }

    public string LoadText(string filePath, bool findCompress, string decryptKey = null, OnlineModel.ResultDelegate resultDelegate = null)
    {
        string text = null;
        string loadFilePath = Application.persistentDataPath + filePath;
        FileInfo theSourceFile = null;
        try
        {
            // Candidates are tried in order: ".e" (only with a key), ".g" (only with
            // findCompress), then the plain file; the first that exists is returned.
            if (decryptKey != null)
            {
                //先搜索已压缩的存档，防止存档丢失
                theSourceFile = new FileInfo(loadFilePath + ".e");
                if (theSourceFile.Exists)
                {
                    Debug.Log("LoadText " + theSourceFile.FullName);
                    text = LoadText(theSourceFile);
                    text = GZipUtil.Decompress(text, decryptKey);
                    return text;
                }
            }
            if (findCompress)
            {
                //先搜索已压缩的存档，防止存档丢失
                theSourceFile = new FileInfo(loadFilePath + ".g");
                if (theSourceFile.Exists)
                {
                    Debug.Log("LoadText " + theSourceFile.FullName);
                    text = LoadText(theSourceFile);
                    // ".g" files are taken as compressed but not encrypted.
                    text = GZipUtil.Decompress(text, null);
                    return text;
                }
            }
            theSourceFile = new FileInfo(loadFilePath);
            if (theSourceFile.Exists)
            {
                Debug.Log("LoadText " + theSourceFile.FullName);
                text = LoadText(theSourceFile);
                return text;
            }
        }
        catch (Exception err)
        {
            // Reading failed part way (a wrong key fails on decrypting), so no text is returned.
            text = null;
            if (resultDelegate != null)
                resultDelegate(false, "读取存档失败！" + err.Message);
        }


        // If no candidate exists the result is null and resultDelegate is not called.
        return text;
    }

    public string LoadText(FileInfo file)
    {
        using StreamReader reader = file.OpenText();
        string text = reader.ReadToEnd();
        reader.Close();
        reader.Dispose();
        return text;
    }
}
