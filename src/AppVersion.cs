/*
 * Supplies the app's version numbers. One is a compile-time version constant, and the others are a
 * build date, a base version string and a build number read lazily from a pipe-separated text
 * resource. Each getter that needs file data checks updatedFromFile and calls UpdateFromFile on
 * first use. After that, the cached fields are reused. The composite version strings join these
 * pieces with dots.
 */
using System;
using UnityEngine;
using Debug = FC.Debug;

public static class AppVersion
{

    public static int _VersionNumber { get { return CURRENT_VERSION; } }

    public static string companyName { get { return "MelroNor"; } }

    public static int majorVersion { get { return CURRENT_VERSION; } }

    public static string BaseVersion { get { if (!updatedFromFile) { UpdateFromFile(); } return _baseVersion; } }

#region Versions
    public const int PD_CHANGE_VERIFICATION_VERSION = 42;
    public const int ARKANOID_VERSION = 41;
    public const int BOMBERMAN_VERSION = 51;
    public const int CENTIPEDE_VERSION = 52;
    public const int DONKEYKONG_VERSION = 53;
    public const int EXCITEBIKE_VERSION = 54;
    public const int TOURNAMENT_VERSION = 55;
    public const int GALAGA_VERSION = 56;
    public const int JAMAICA_VERSION = 57;
    public const int PROGRESSIVE_VERSION = 58;
    public const int ICE_CLIMBERS_VERSION = 59;
    public const int JOUST_VERSION = 60;
    public const int KIRBY_VERSION = 61;
    public const int LEMMINGS_VERSION = 62;
    public const int LEMMINGS_V2_VERSION = 63;
    public const int NINTENDOGS_VERSION = 64;
    public const int OUTRUN_VERSION = 65;
    public const int PAPERBOY_VERSION = 66;
    public const int QBERT_VERSION = 67;
    public const int RAMPAGE_VERSION = 68;
    public const int RAMPAGE2_VERSION = 69;
    public const int SONIC_VERSION = 70;
    public const int TETRIS_VERSION = 71;
    public const int ULTIMA_VERSION = 72;
    public const int VECTORMAN_VERSION = 73;
    public const int W_VERSION = 74;

    public const int VERSION_MOBIUS = 122;

    //Deprecated, use buildDate and jenkinsBuildNumber instead
    public static int buildDateInt { get { if (!updatedFromFile) { UpdateFromFile(); } return _buildDate; } private set { _buildDate = value; } }
    public static int buildDate { get { if (!updatedFromFile) { UpdateFromFile(); } return _buildDate; } }

    private static int _buildDate = 0;

    public static int jenkinsBuildNumber { get { if (!updatedFromFile) { UpdateFromFile(); } return _jenkinsBuildNumber; } } //For Jenkins to build numbers/ versioning

    private static int _jenkinsBuildNumber = 0;
    /// <summary>
    /// Both _VersionNumber and majorVersion return this value, which is 122.
    /// </summary>
    public const int CURRENT_VERSION = VERSION_MOBIUS;
#endregion Versions

    private static string _baseVersion = null;
    /// <summary>
    /// For example, base version "2.3" and build number 45 give "2.3.45". A null base version
    /// concatenates as empty, giving ".45".
    /// </summary>
    public static string appStoreVersion { get { if( !updatedFromFile ) { UpdateFromFile(); } return BaseVersion + "." + jenkinsBuildNumber; } }
    /// <summary>
    /// With file text "100|2.3|45" this yields "2.3.45.100.122".
    /// </summary>
    public static string fullVersion { get { if( !updatedFromFile ) { UpdateFromFile(); } return BaseVersion + "." + jenkinsBuildNumber + "." + buildDate + "." + CURRENT_VERSION; } }
    public static string fullVersionStr { get { return ("v" + fullVersion); } }
    /// <summary>
    /// Formats UTC now as two-digit year, month, day and hour, then parses the result as one int.
    /// Eight digits stay below int's limit.
    /// </summary>
    private static int currentDateString { get { return Int32.Parse(DateTime.UtcNow.ToString("yyMMddHH")); //Same results as PHP's date("ymdH")
    } }

    private static string buildInfoPath { get { 
            return string.Empty; 
        } }

    private static bool updatedFromFile = false;

    public static void SetBuildNumberFromBuildServer(string baseVersion, int buildVersion) {
    }

    private static void WriteBuildNumber(string baseVersion, int buildNumber) {
    }

    /// <summary>
    /// Expects "date|baseVersion|buildNumber" and ignores any fields after the third. With fewer
    /// than three fields, the defaults stay: 0, null and 0. If a later field fails to parse, any
    /// field assigned before it keeps its new value.
    /// </summary>
    private static void UpdateFromFile() {
        TextAsset ta = Resources.Load("AppVersion/build_info") as TextAsset;
        string input = ta.text;

        string[] args = input.Split('|');
        if(args.Length >= 3) {
            try {
                _buildDate = Int32.Parse(args[0]);
                _baseVersion = args[1];
                _jenkinsBuildNumber = Int32.Parse(args[2]);
            } catch(Exception e) {
                Debug.LogError("Bad input: " + e.ToString());
            }
        }

        // Set whether or not parsing succeeded, so a malformed file is not parsed again.
        updatedFromFile = true;
    }

    private static void WriteToInfoFile(int date, string baseVersion, int buildNumber) {
    }
}
