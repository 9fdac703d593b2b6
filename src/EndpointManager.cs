using System;
using System.Collections;

/// <summary>
/// Asks the endpoints service where the game's servers are, and hands the answer to a callback with
/// the service's address.
/// </summary>
public class EndpointManager
{
    private static EndpointManager s_Instance;

    public static EndpointManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new EndpointManager();
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Coroutine: requests the endpoints and calls onEndpoints(url, endpoints) with the reply.
    /// </summary>
    public IEnumerator Initialize(Action<string, EndpointsObject> onEndpoints)
    {
        yield return null;
        throw new NotImplementedException();
    }
}
