// Stand-in for the Unity engine: UnityEngine.Networking.UploadHandler and UploadHandlerRaw, the body a request sends.
using System;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
            contentType = "application/octet-stream";
        }
    }
}
