// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (Unity engine is not part of this
// project): this machine is not Android, so the Java side is a small simulation. It knows the Unity
// player's activity and its files folder (getFilesDir().getPath(), from the setting ANDROID_FILES_DIR,
// default Application.persistentDataPath) and java.io.File; any other class or method fails as a missing
// one does in Java, with an exception.
using System;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        const string UnityPlayerClass = "com.unity3d.player.UnityPlayer";
        const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";
        const string FileClass = "java.io.File";

        readonly string m_ClassName;
        readonly string m_Path;

        /// <summary>Makes a Java object; only java.io.File(String path) exists here.</summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            if (className == FileClass && args != null && args.Length == 1 && args[0] is string path)
            {
                m_ClassName = className;
                m_Path = path;
                return;
            }
            throw new Exception("java.lang.ClassNotFoundException: " + className + " (this machine is not Android)");
        }

        /// <summary>One of the simulated Java objects (or classes) that this stand-in knows.</summary>
        internal AndroidJavaObject(bool known, string className, string path)
        {
            m_ClassName = className;
            m_Path = path;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object result;
            if (m_ClassName == ActivityClass && methodName == "getFilesDir" && NoArgs(args))
                result = new AndroidJavaObject(true, FileClass, FilesDir());
            else if (m_ClassName == FileClass && methodName == "getPath" && NoArgs(args))
                result = m_Path;
            else
                throw NoSuchMethod(methodName);
            return (T)result;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw NoSuchMethod(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (m_ClassName == UnityPlayerClass && fieldName == "currentActivity")
                return (T)(object)new AndroidJavaObject(true, ActivityClass, null);
            throw new Exception("java.lang.NoSuchFieldError: no static field " + fieldName + " in " + m_ClassName);
        }

        Exception NoSuchMethod(string methodName)
        {
            return new Exception("java.lang.NoSuchMethodError: no method " + methodName + " in " + m_ClassName);
        }

        static bool NoArgs(object[] args)
        {
            return args == null || args.Length == 0;
        }

        /// <summary>The app's internal files folder as Java gives it: absolute, no trailing separator.</summary>
        static string FilesDir()
        {
            string dir = Environment.GetEnvironmentVariable("ANDROID_FILES_DIR");
            if (string.IsNullOrEmpty(dir)) return Application.persistentDataPath;
            string full = Path.GetFullPath(dir);
            return full.Length > 1 ? full.TrimEnd('/') : full;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>A Java class; only the Unity player class exists here.</summary>
        public AndroidJavaClass(string className)
            : base(true, Known(className), null)
        {
        }

        static string Known(string className)
        {
            if (className != "com.unity3d.player.UnityPlayer")
                throw new Exception("java.lang.ClassNotFoundException: " + className + " (this machine is not Android)");
            return className;
        }
    }
}
