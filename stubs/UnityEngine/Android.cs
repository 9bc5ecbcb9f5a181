// Part of the stand-in for the Unity engine: the phone's Java bridge, standing in for a device that is not here.
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal readonly string className;
        internal AndroidJavaObject(string className) { this.className = className; }

        // UnityPlayer.currentActivity is the activity; no other static field has a value here.
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Debug.Log($"[Android] {className}.{fieldName}");
            if (fieldName == "currentActivity" && typeof(FieldType) == typeof(AndroidJavaObject))
                return (FieldType)(object)new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
            return default;
        }

        // No Java code runs here: a call answers nothing (default). InstallApk hands a readable package to the
        // installer and answers no error (blank), as a phone does; a missing or empty file is an error naming the path.
        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Debug.Log($"[Android] {className}.{methodName}({string.Join(", ", args.Select(a => a?.ToString() ?? "null"))})");
            if (methodName == "InstallApk" && typeof(ReturnType) == typeof(string))
            {
                string path = args.FirstOrDefault()?.ToString();
                if (path == null || !System.IO.File.Exists(path) || new System.IO.FileInfo(path).Length == 0)
                    return (ReturnType)(object)$"The package at {path} is missing or empty.";
                Debug.Log($"[Android] the package at {path} is handed to the installer");
                return (ReturnType)(object)"";
            }
            return default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
