// Stand-in for the Unity engine: UnityEngine.TextAsset, a text file asset.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }
}
