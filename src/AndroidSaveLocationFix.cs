/*
 * Copies save data from the Android activity's internal files directory into Unity's
 * persistentDataPath when the two paths differ. Fix reads both paths and acts only when the log
 * file exists at the internal path but not yet at the Unity path. In that case it copies the log
 * file first, then numbered save files 0 to 4, skipping any slot that is missing internally or
 * already present at the destination. It returns true only once the log file has been copied; in
 * every other case it returns false.
 */
using System.IO;
using UnityEngine;

public static class AndroidSaveLocationFix
{
    public static bool Fix()
    {
        string unityPath = Application.persistentDataPath;
        string internalPath = GetInternalPath();

        FC.Debug.Log("AndroidSaveLocationFix: unityPath=" + unityPath + ", internalPath=" + internalPath);

        // Equal paths mean there is nothing to move, so the method returns false at once.
        if (unityPath != internalPath)
        {
            try
            {
                // check whether DataLog file exists
                if (File.Exists(GetLogFilename(internalPath)) && !File.Exists(GetLogFilename(unityPath)))
                {
                    // copy DataLog file into the new location
                    File.Copy(GetLogFilename(internalPath), GetLogFilename(unityPath));

                    // and also try to sync out save files into the new location
                    for (int i = 0; i < 5; i++)
                    {
                        // Each slot has its own try, so one failing copy is logged and the
                        // remaining slots are still tried.
                        try
                        {
                            if (File.Exists(GetSaveFilename(internalPath, i)) && !File.Exists(GetSaveFilename(unityPath, i)))
                            {
                                File.Copy(GetSaveFilename(internalPath, i), GetSaveFilename(unityPath, i));
                            }
                        }
                        catch (System.Exception ex)
                        {
                            FC.Debug.LogWarning("AndroidSaveLocationFix: SaveLog error, i=" + i + ". " + ex.ToString());
                        }
                    }

                    FC.Debug.Log("AndroidSaveLocationFix: success!");
                    // Reached even if some save copies failed, because the log copy has already
                    // succeeded.
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                FC.Debug.LogWarning("AndroidSaveLocationFix: DataLog error. " + ex.ToString());
            }

            // Also reached when the log is missing internally or already exists at the Unity path,
            // so existing destination files are never overwritten.
            return false;
        }

        return false;
    }

    private static string GetInternalPath()
    {
        // Asks Android for the current activity's getFilesDir().getPath() through JNI.
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject act = cls.GetStatic<AndroidJavaObject>("currentActivity");
        return act.Call<AndroidJavaObject>("getFilesDir").Call<string>("getPath");
    }

    private static string GetSaveFilename(string path, int id)
    {
        // For example, path "/a" and id 3 give "/a/Save_3.exe".
        return string.Format("{0}/Save_{1}.exe", path, id);
    }

    private static string GetLogFilename(string path)
    {
        return string.Format("{0}/Save_Log.exe", path);
    }
}
