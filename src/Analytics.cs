using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Static stats gathered during play and sent as tab-separated header and value rows to serverURL.
/// </summary>
public class Analytics {
    public static string levelName;
    public static string gameState;  // W Win; L Loose; _ others
    public static int score;
    public static float timePlayed;
    public static int stars;
    public static int numMoves;
    public static string gameMode;
    public static int unusedGemsCount;
    public static int[] powerUsedCount;
    public static bool cheated;
    public static bool unityEditor;
    
    /* The use of the Subversion revisiont number is very
     * important so that a log file can be tied to a particular
     * version of the source in case of duplicate login
     * issues. SVN rev of 0 means Unity was run but didn't have
     * any checks run on it. 
     */
     public static string svnRev = "???";

    /// <summary>
    /// Empty means no session ID yet; getUserSessionID makes one 6-character ID the first time it
    /// is needed and keeps it.
    /// </summary>
    private static string id = string.Empty;
    /// <summary>
    /// The ANALYTICS_URL setting, read at each post, points the posts at another stats server.
    /// </summary>
    private static string serverURL {
        get { return Environment.GetEnvironmentVariable("ANALYTICS_URL") ?? "http://stats.example/analytics.php"; }
    }
    private static string gameStatFilePrefix = "gamestats_v6";
    private static string systemInfoFilePrefix = "systeminfo_v6";

    public static void resetStats()
    {
        levelName = "?.?";
        gameState = "_";
        score = 0;
        timePlayed = 0f;
        stars = 0;
        numMoves = 0;
        gameMode = "?";
        unusedGemsCount = 0;
        // One counter per PowerType name, indexed by the enum's int value; this assumes the enum
        // values run 0..N-1.
        powerUsedCount = new int[Enum.GetNames(typeof(PowerType)).Length];
        cheated = false;
        unityEditor = false;
    }

    public static void powerUsed(PowerType type)
    {
        // Creates the counters on first use so powerUsed works without resetStats being called
        // first.
        if (powerUsedCount == null)
        {
            powerUsedCount = new int[Enum.GetNames(typeof(PowerType)).Length];
        }
        ++powerUsedCount[(int)type];
    }

    public static void submitGameStats(MonoBehaviour mb)
    {
        mb.StartCoroutine(postStats());
    }

    public static void submitSystemInfo(MonoBehaviour mb)
    {
        mb.StartCoroutine(postSystemInfo());
    }

    /* Sometimes game data needs to be added to the fields at
     * a time when there is no game to store. At such times the
     * data can be accumulated in this function and stored the
     * next time the GameManager is satisfied that all data is
     * available
     * 
     * The 'type' should be kepy short as it is used in a file name.
     * There is no naming conflict if games send the same message type.
     */
    public static void submitCustomMessage(MonoBehaviour mb, string message, string type)
    {
        mb.StartCoroutine(submitCustomMessage(message, type));
    }

    private static string generateAlphanumericID(int length)
    {
        string result = string.Empty;
        string baseStr = "0123456789abcdefghijklmnopqrstuvwxABCDEFGHIJKLMNOPQRSTUVWXYZ";
        for (int n = 0; n < length; ++n)
        {
            result += baseStr[UnityEngine.Random.Range(0, baseStr.Length)];
        }
        return result;
    }

    private static string getUserSessionID()
    {
        if (id == string.Empty)
        {
            id = generateAlphanumericID(6);
        }
        return id;
    }

    private static IEnumerator postStats()
    {
        SimpleMessage msg = new SimpleMessage();
        msg.Add("session id", getUserSessionID());
        // The device ID is sent only as its SHA-256 hex hash.
        msg.Add("DevID", getHashSha256(SystemInfo.deviceUniqueIdentifier));
        msg.Add("level name", levelName);
        msg.Add("game state", gameState);
        msg.Add("score", score.ToString());
        msg.Add("time played", timePlayed.ToString());
        msg.Add("stars earned", stars.ToString());
        msg.Add("number of moves", numMoves.ToString());
        msg.Add("game mode", gameMode);
        msg.Add("number of unused games", unusedGemsCount.ToString());
        string[] powerNames = Enum.GetNames(typeof(PowerType));
        // Needs powerUsedCount to be set, either by resetStats or by powerUsed.
        for (int n = 0; n < powerUsedCount.Length; ++n)
        {
            msg.Add(powerNames[n]+" used", powerUsedCount[n].ToString());
        }
        msg.Add("cheated", cheated.ToString());
        msg.Add("unity editor", unityEditor.ToString());
        msg.Add("svnRev", svnRev);

        WWWForm form = new WWWForm();
        form.AddField("type", gameStatFilePrefix);
        form.AddField("header", msg.getKeysString());
        form.AddField("msg", msg.getValuesString());
        WWW w = new WWW(serverURL, form);
        yield return w;
    }

    private static IEnumerator postSystemInfo()
    {
        SimpleMessage msg = new SimpleMessage();
        msg.Add("session id", getUserSessionID())
            .Add(SceneQualitySetting.GetSystemInfoString(true, false), SceneQualitySetting.GetSystemInfoString(false, true))
            .Add("svnRev", svnRev);


        WWWForm form = new WWWForm();
        form.AddField("type", systemInfoFilePrefix);
        form.AddField("header", msg.getKeysString());
        form.AddField("msg", msg.getValuesString());
        WWW w = new WWW(serverURL, form);
        yield return w;
    }

    private static IEnumerator submitCustomMessage(string message, string type)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", type);
        form.AddField("header", "id\t"+SceneQualitySetting.GetSystemInfoString(true, false));
        form.AddField("msg", getUserSessionID()+"\t"+SystemInfo.deviceName+"\n"+message);
        WWW w = new WWW(serverURL, form);
        yield return w;
    }

    /// <summary>
    /// Returns 64 lowercase hex characters, two for each of the 32 hash bytes.
    /// </summary>
    public static string getHashSha256(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        SHA256Managed hashstring = new SHA256Managed();
        byte[] hash = hashstring.ComputeHash(bytes);
        string hashString = string.Empty;
        foreach (byte x in hash)
        {
            hashString += string.Format("{0:x2}", x);
        }
        return hashString;
    }

    /// <summary>
    /// Keeps keys and values in two parallel lists, so the two tab-joined strings line up column by
    /// column.
    /// </summary>
    class SimpleMessage
    {
        List<string> keys = new List<string>();
        List<string> values = new List<string>();

        public SimpleMessage() {}

        public SimpleMessage Add(string key, string value)
        {
            keys.Add(key);
            values.Add(value);
            return this;
        }

        private string getStringFromList(List<string> list)
        {
            string result = string.Empty;
            foreach (string s in list)
            {
                // The tab goes between items only, so "a","b" becomes "a\tb". A value that itself
                // contains a tab would shift the columns.
                if (result.Length > 0)
                {
                    result += "\t";
                }
                result += s;
            }
            return result;
        }

        public string getKeysString()
        {
            return getStringFromList(keys);
        }
 
        public string getValuesString()
        {
            return getStringFromList(values);
        }
    }
}
