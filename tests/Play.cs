using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Parse;
using UnityEngine;
using UnityEngine.UI;

// The game shares static state (the scene, GameData.Shared, the singletons), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Plays the game through the player from a fresh start screen, with its own save folder and server store.
public class Play
{
    public readonly Player player = new Player(TextWriter.Null);
    public readonly string saves;
    public const string Create = "Canvas/CreateRolePanel(Clone)";
    public const string Alert = "Canvas/AlertsPanel(Clone)/AlertPanel(Clone)";

    // A new start of the program; the scene before it is closed as a quit closes it.
    public Play(string store = null, string saves = null)
    {
        // The closing scene's server calls belong to this frame loop, which Clear ends with it.
        FrameLoop.Install();
        FrameLoop.Clear();
        this.saves = saves ?? Path.Combine(Path.GetTempPath(), "play-" + Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = this.saves;
        ParseClient.StorePath = store ?? this.saves + "-store";
        player.Start();
    }

    // A new game up to the create screen: Start, the first server, Start in the prelude.
    public Play ToCreateRole()
    {
        Run("wait 1\nclick Canvas/Start\nwait 1\nclick Canvas/ServersPanel(Clone)/List/Content/Item(Clone)\nwait 1\nclick Canvas/PreludePanel(Clone)/Panel/Start\nwait 1");
        return this;
    }

    // A new game to the first city, with the hero of that name; the server's notice is read and closed.
    public Play NewGame(string name)
    {
        ToCreateRole().Run($"type {Create}/RoleInfo/Name/Input {name}\nclick {Create}/Create\nwait 2\nshow Canvas/CityPanel(Clone)\nclick {Alert}/Action/Ok");
        return this;
    }

    // What the server's operator enters: a field on the rows of a table whose key has the value.
    public static void Operator(string table, string key, string value, string field, JToken to)
    {
        Rows(table, rows =>
        {
            foreach (JObject row in rows)
                if ((string)row[key] == value)
                    row[field] = to;
        });
    }

    // A row the server's operator adds to a table.
    public static void Operator(string table, JObject row)
    {
        row["objectId"] = Guid.NewGuid().ToString("N").Substring(0, 10);
        Rows(table, rows => rows.Add(row));
    }

    // The rows of a table on the server.
    public static JArray Rows(string table)
    {
        string file = Path.Combine(ParseClient.StorePath, table + ".json");
        return File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
    }

    static void Rows(string table, Action<JArray> edit)
    {
        JArray rows = Rows(table);
        edit(rows);
        File.WriteAllText(Path.Combine(ParseClient.StorePath, table + ".json"), rows.ToString());
    }

    static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t?.childCount ?? 0).Select(t.GetChild);

    // A node's shown texts, run together.
    public static string Texts(Transform t) => (t.GetComponent<Text>()?.text ?? "") + string.Concat(Children(t).Where(c => c.gameObject.activeSelf).Select(Texts));

    // The alerts and rewards shown, each built in an AlertsPanel under the Canvas.
    public static List<Transform> Popups() => Children(Player.Node("Canvas")).Where(c => c.name == "AlertsPanel(Clone)").SelectMany(Children).Where(c => c.gameObject.activeSelf).ToList();

    // Waits up to the seconds given for an alert or reward (a battle's end), then closes every one with its Ok; answers their texts.
    public string ClosePopups(float seconds = 0)
    {
        for (float t = 0; t < seconds && Popups().Count == 0; t += 0.5f) player.Wait(0.5f);
        string said = "";
        for (List<Transform> p; (p = Popups()).Count > 0; player.Wait(0.1f))
        {
            said += Texts(p[0]) + "\n";
            p[0].Find("Action/Ok").GetComponent<Button>().onClick.Invoke();
        }
        return said;
    }

    // Runs the commands, one a line, then answers what show prints.
    public string Run(string commands, string show = null)
    {
        foreach (string line in commands.Split('\n'))
            try { player.Run(line); }
            catch (ArgumentException ex) { throw new ArgumentException(ex.Message + " on this screen:\n" + Player.Show(), ex); }
        return Player.Show(show);
    }
}
