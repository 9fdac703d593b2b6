// Stand-in for the Unity engine: UnityEngine.TouchScreenKeyboard, the on-screen keyboard (its text is set by the host).
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text)
        {
            this.text = text;
            active = true;
        }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            // keyboardType is ignored and nothing shows; Unity's Open brings up the device
            // keyboard.
            return new TouchScreenKeyboard(text);
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default = 0,
        ASCIICapable = 1,
        NumbersAndPunctuation = 2,
        URL = 3,
        NumberPad = 4,
        PhonePad = 5,
        NamePhonePad = 6,
        EmailAddress = 7
    }
}
