/*
 * Exercises FileUtil's keyed text save and load, and GZipUtil's folder compression, against a
 * fresh temporary persistentDataPath.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveFileTests
{
    // A hero id is a 32-digit Guid; its last 24 characters are the save's key.
    static readonly string heroId = Guid.NewGuid().ToString("N");

    /// <summary>
    /// xUnit builds a new instance for each test, so each test writes into its own empty folder
    /// under the temp path.
    /// </summary>
    public SaveFileTests()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "SaveFileTests-" + Guid.NewGuid().ToString("N"));
    }

    [Fact]
    public void WrongKeyReportsFailureAndMissingFileGivesNull()
    {
        string path = "/Save/" + heroId + "/GameData.json";
        Singleton<FileUtil>.Shared.SaveText(path, "{}", true, heroId.Substring(8));

        string failure = null;
        // The key comes from another random Guid, so the read fails: LoadText returns null and
        // passes the callback a message that starts with the read-failure text.
        string text = Singleton<FileUtil>.Shared.LoadText(path, true, Guid.NewGuid().ToString("N").Substring(8), (result, msg) => failure = msg);
        Assert.Null(text);
        Assert.StartsWith("读取存档失败！", failure);

        failure = null;
        // A missing file is not treated as a failure: null comes back and the callback is never
        // called.
        Assert.Null(Singleton<FileUtil>.Shared.LoadText("/Save/none/GameData.json", true, heroId.Substring(8), (result, msg) => failure = msg));
        Assert.Null(failure);
    }

    [Fact]
    public void DecompressingAFolderTakesOnlyItsGzipFiles()
    {
        DirectoryInfo dir = Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "data");
        GZipUtil.Compress(dir);
        File.Delete(Path.Combine(dir.FullName, "a.txt"));
        File.WriteAllText(Path.Combine(dir.FullName, "b.txt"), "plain");
        // Decompress restores a.txt from a.txt.gz, keeps the .gz beside it and leaves the plain
        // b.txt untouched.
        GZipUtil.Decompress(dir);
        Assert.Equal("data", File.ReadAllText(Path.Combine(dir.FullName, "a.txt")));
        Assert.Equal(new[] { "a.txt", "a.txt.gz", "b.txt" }, dir.GetFiles().Select(f => f.Name).OrderBy(n => n, StringComparer.Ordinal));
    }
}
