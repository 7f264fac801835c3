// Stand-in for the Parse client SDK: an in-process store of the game server's tables, kept as JSON files in a folder (PARSE_STORE).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Parse
{
    /// <summary>
    /// Entry point. The ServerURI handed to Initialize is remembered but never contacted: every
    /// table lives in StorePath. Until Initialize is called there is no server behind the client,
    /// and every call fails the way an unreachable server would.
    /// </summary>
    public static class ParseClient
    {
        public class Configuration
        {
            public string ApplicationID { get; set; }
            public string ServerURI { get; set; }
        }

        public static Action<string> Log { set; get; }

        public static Configuration CurrentConfiguration { get; private set; }

        static string storePath;

        /// <summary>Folder holding one JSON file per table. Default: $PARSE_STORE, else &lt;temp&gt;/ParseStore.</summary>
        public static string StorePath
        {
            get
            {
                if (storePath != null) return storePath;
                string env = Environment.GetEnvironmentVariable("PARSE_STORE");
                return string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "ParseStore") : env;
            }
            set { storePath = value; }
        }

        /// <summary>
        /// Folder of seed tables (&lt;Table&gt;.json) copied into the store when the table has no file
        /// yet: the first stubs/Parse/seed found upward from the application's folder. Null: no seeding.
        /// </summary>
        public static string SeedPath { get; } = FindSeedPath();

        static string FindSeedPath()
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string candidate = Path.Combine(dir.FullName, "stubs", "Parse", "seed");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        public static void Initialize(Configuration config)
        {
            CurrentConfiguration = config ?? new Configuration();
            Directory.CreateDirectory(StorePath);
            WriteLog("Parse stand-in initialized (app " + CurrentConfiguration.ApplicationID + "); store: " + StorePath
                + "; seed: " + (SeedPath ?? "none") + "; " + CurrentConfiguration.ServerURI + " is not contacted.");
        }

        internal static bool IsInitialized { get { return CurrentConfiguration != null; } }

        internal static void EnsureReachable()
        {
            if (!IsInitialized)
                throw new ParseException(ParseException.ConnectionFailed, "server unreachable: ParseClient.Initialize has not been called");
        }

        internal static void WriteLog(string msg)
        {
            Action<string> log = Log;
            if (log != null) log(msg);
        }
    }

    /// <summary>Cloud code. Only "getTime" exists: the machine's time in ms since 1970-01-01 UTC.</summary>
    public static class ParseCloud
    {
        public static async Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            ParseClient.EnsureReachable();
            await Task.Yield();
            if (name != "getTime")
                throw new ParseException(ParseException.ScriptFailed, "Invalid function: \"" + name + "\"");
            object result;
            if (!ParseValues.TryConvert(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), typeof(T), out result))
                throw new InvalidCastException("getTime answers a number, not " + typeof(T).Name);
            return (T)result;
        }
    }

    public class ParseException : Exception
    {
        public const int ConnectionFailed = 100;
        public const int ObjectNotFound = 101;
        public const int ScriptFailed = 141;

        public int Code { get; private set; }

        public ParseException(int code, string message) : base(message)
        {
            Code = code;
        }
    }
}
