// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequestAsyncOperation, what SendWebRequest returns.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }
    }
}
