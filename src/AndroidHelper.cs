using System;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// Reads the app's signing certificate and the installed apps through the Android bridge.
/// </summary>
public static class AndroidHelper
{
    const int GET_SIGNATURES = 64;

    static AndroidJavaObject Activity()
    {
        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            return player.GetStatic<AndroidJavaObject>("currentActivity");
    }

    /// <summary>
    /// SHA-1 of the first signing certificate in upper-case hex; "unsigned" when the device gives
    /// no certificate.
    /// </summary>
    public static string GetCurrentApplicationSignature()
    {
        AndroidJavaObject activity = Activity();
        string package = activity.Call<string>("getPackageName");
        AndroidJavaObject info = activity.Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getPackageInfo", package, GET_SIGNATURES);
        AndroidJavaObject[] signatures = info.Get<AndroidJavaObject[]>("signatures");
        byte[] cert = signatures == null || signatures.Length == 0 ? null : signatures[0].Call<byte[]>("toByteArray");
        if (cert == null || cert.Length == 0)
            return "unsigned";
        return Convert.ToHexString(SHA1.HashData(cert));
    }

    /// <summary>
    /// True when the package manager knows the package: its info names that same package.
    /// </summary>
    public static bool AppInstalled(string packageName)
    {
        AndroidJavaObject info = Activity().Call<AndroidJavaObject>("getPackageManager").Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
        return info != null && info.Get<string>("packageName") == packageName;
    }
}
