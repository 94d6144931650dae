using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Client of the game's leaderboard server: posts a named query on a table with its arguments to
/// url and hands the JSON answer back.
/// </summary>
public class WebDatabase : SingletonPersistent<WebDatabase>
{
    private const string PlayerGuidKey = "player.guid";

    public string url;

    /// <summary>
    /// The id the server knows this player by, made on first use and kept in ObscuredPrefs.
    /// </summary>
    public static string PlayerGUID
    {
        get
        {
            if (!ObscuredPrefs.HasKey(PlayerGuidKey))
            {
                ObscuredPrefs.SetString(PlayerGuidKey, Guid.NewGuid().ToString("N"));
            }

            return ObscuredPrefs.GetString(PlayerGuidKey);
        }
    }

    /// <summary>
    /// The arguments go as fields arg0, arg1, … in their order. A network or HTTP error goes to
    /// onFail with its message, when
    /// one is given.
    /// </summary>
    public IEnumerator GetValues(string table, string request, string[] args, Action<string> onSuccess, Action<string> onFail = null)
    {
        WWWForm form = new WWWForm();
        form.AddField("table", table);
        form.AddField("request", request);
        for (int i = 0; i < args.Length; i++)
        {
            form.AddField("arg" + i, args[i]);
        }

        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogWarning("WebDatabase " + request + ": " + www.error);
                if (onFail != null)
                {
                    onFail(www.error);
                }
            }
            else
            {
                onSuccess(www.downloadHandler.text);
            }
        }
    }
}
