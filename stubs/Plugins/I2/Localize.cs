// Stand-in for the I2 Localization plug-in: the Localize component, for its TermModification.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public enum TermModification
        {
            DontModify,
            ToUpper,
            ToLower
        }
    }
}
