// Stand-in for the Unity engine: UnityEngine.Networking.DownloadHandler and its kinds: what a UnityWebRequest keeps of
// the reply (the bytes; an asset bundle made from a bundle listing).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] m_Data;

        public bool isDone { get; private set; }

        public byte[] data
        {
            get { return m_Data; }
        }

        public string text
        {
            get { return m_Data != null ? Encoding.UTF8.GetString(m_Data) : null; }
        }

        internal virtual void Receive(byte[] received)
        {
            m_Data = received;
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www)
        {
            return www.downloadHandler != null ? www.downloadHandler.text : null;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle m_Bundle;
        private bool m_Loaded;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
        }

        public DownloadHandlerAssetBundle(string url, uint version, uint crc)
        {
        }

        // The bundle made from the downloaded listing, or null when the download failed or was no listing.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_Loaded && data != null)
                {
                    m_Loaded = true;
                    m_Bundle = AssetBundle.LoadFromMemory(data);
                }
                return m_Bundle;
            }
        }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            DownloadHandlerAssetBundle handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null || www.result != UnityWebRequest.Result.Success)
            {
                return null;
            }
            return handler.assetBundle;
        }
    }
}
