/*
 * Forwards Unity log output to a remote log server. One persistent instance, held in TrLogSQL,
 * posts a startup record when it wakes and then formats each reported message in CaptureLog and
 * posts it through the Save coroutine, which adds application and device details to every request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class LogSQL : MonoBehaviour {
    /// <summary>
    /// Transform of the first instance to wake; Awake keeps that instance and destroys any later
    /// copy.
    /// </summary>
    public static Transform TrLogSQL;
    /// <summary>
    /// Address of the game's log server, which Logo also asks for the connection check.
    /// </summary>
    public static string Url = "https://203.0.113.7/GAMEs_Server_LOG/WebForm1.aspx\\Log";

    void Awake () {
        if (TrLogSQL != null) {
			
            Destroy(gameObject);
		} else {
            DontDestroyOnLoad(this);
            TrLogSQL = transform;
            // Startup record: empty text with IsConn 1, whereas captured messages send 0.
            StartCoroutine (Save (string.Empty, 1));
            // Subscribed only by the surviving instance, so each message is posted once.
            Application.logMessageReceived += CaptureLog;
        }
    }
    void CaptureLog (string condition, string stacktrace, LogType type) {
        string log = string.Empty;
        // A type not matched below keeps an empty prefix; Debug.LogWarning("x") gives "Warning -
        // | output: x | stack: " plus both traces.
        if (type == LogType.Assert) {
            log = "Assert - ";
        } else if (type == LogType.Error) {
            log = "Error - ";
        } else if (type == LogType.Exception) {
            log = "Exception - ";
        } else if (type == LogType.Log) {
            log = "Log - ";
        } else if (type == LogType.Warning) {
            log = "Warning - ";
        }
        log += " | output: " + condition;
        // Unity's reported trace is followed by the trace of the current call.
        log += " | stack: " + stacktrace + StackTraceUtility.ExtractStackTrace ();
        StartCoroutine (Save (log, 0));
    }
    public static IEnumerator Save (string TextLog, int is_conn) {
    
        // Device and screen details are joined with " | " into the single AndroidVer value; only
        // TextLog goes through Escape.
        string jsonString =
        "{ " +
        "ProductName: \"" + Application.productName + "\", " +
        "PS_bundleId: \"" + Application.identifier + "\", " +
        "PS_bundleVer: \"" + Application.version + "\", " +
        "AndroidVer: \"" +
        "deviceModel: " + SystemInfo.deviceModel + " | " +
        "deviceName: " + SystemInfo.deviceName + " | " +
        "deviceType: " + SystemInfo.deviceType + " | " +
        "deviceUniqueIdentifier: " + SystemInfo.deviceUniqueIdentifier + " | " +
        "operatingSystem: " + SystemInfo.operatingSystem + " | " +
        "systemMemorySize: " + SystemInfo.systemMemorySize + " | " +

        "processorCount: " + SystemInfo.processorCount + " | " +
        "processorType: " + SystemInfo.processorType + " | " +
        "currentResolution.width: " + Screen.currentResolution.width + " | " +
        "currentResolution.height: " + Screen.currentResolution.height + " | " +
        "dpi: " + Screen.dpi + " | " +
        "fullScreen: " + Screen.fullScreen + " | " +
        "graphicsDeviceName: " + SystemInfo.graphicsDeviceName + " | " +
        "graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor + " | " +
        "graphicsMemorySize: " + SystemInfo.graphicsMemorySize + " | " +
        "graphicsPixelFillrate: " + SystemInfo.graphicsPixelFillrate + " | " +
        "maxTextureSize: " + SystemInfo.maxTextureSize +
        "\"" + ", " +
        "TextLog: \"" + Escape (TextLog) + "\", " +
        "IsConn: \"" + is_conn + "\"}";

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
      
        // Passing a body makes WWW send a POST with these UTF-8 bytes and the header above.
        WWW www = new WWW (Url, Encoding.UTF8.GetBytes (jsonString.ToCharArray ()), headers);
        // Only waits for completion; the response and any error are not read.
        yield return www;

    }
    /// <summary>
    /// Escapes quotes, backslashes and control characters, so a message or stack trace stays one
    /// JSON string.
    /// </summary>
    static string Escape (string text) {
        StringBuilder sb = new StringBuilder ();
        foreach (char c in text) {
            if (c == '"' || c == '\\') {
                sb.Append ('\\').Append (c);
            } else if (c < ' ') {
                sb.Append ("\\u").Append (((int)c).ToString ("x4"));
            } else {
                sb.Append (c);
            }
        }
        return sb.ToString ();
    }
}
