using System;
using System.Collections;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Asks the endpoints service where the game's servers are, and hands the answer to a callback with
/// the service's address. The service's address is the GAME_ENDPOINTS_URL setting.
/// </summary>
public class EndpointManager : SingletonWithoutMonoBehaviour<EndpointManager>
{
    public const string URL_SETTING = "GAME_ENDPOINTS_URL";

    /// <summary>
    /// Coroutine: requests the endpoints and calls onEndpoints(url, endpoints) with the reply. When
    /// the request or the reply fails the error is logged and onEndpoints is not called, so the
    /// caller finds no server address; a failed request shows the connection popup, whose OK
    /// restarts the game.
    /// </summary>
    public IEnumerator Initialize(Action<string, EndpointsObject> onEndpoints)
    {
        string url = Environment.GetEnvironmentVariable(URL_SETTING);
        if (string.IsNullOrEmpty(url))
        {
            Debug.LogError("EndpointManager.Initialize: " + URL_SETTING + " is not set");
            yield break;
        }

        UnityWebRequest request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();
        EndpointsObject endpoints = null;
        if (request.result == UnityWebRequest.Result.Success)
        {
            try
            {
                endpoints = JsonConvert.DeserializeObject<EndpointsObject>(request.downloadHandler.text);
            }
            catch (JsonException e)
            {
                Debug.LogError("EndpointManager.Initialize: bad reply from " + url + ": " + e.Message);
            }
        }
        else
        {
            Debug.LogError("EndpointManager.Initialize: " + url + " failed: " + request.error);
            // As for a failed login: the only way on is a restart.
            PopupManager.Instance().NewOkayPopup(ScriptLocalization.TXT_SCRIPTS_Connection_Issue, ScriptLocalization.TXT_SCRIPTS_Connection_CouldNotConnect,
                () =>
                {
                    StartSceneManager.RestartGame();
                });
        }
        request.Dispose();

        if (endpoints != null && onEndpoints != null)
        {
            onEndpoints(url, endpoints);
        }
    }
}
