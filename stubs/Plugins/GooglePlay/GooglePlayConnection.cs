// Stand-in for the Android Native (Google Play) plug-in: its components, which the game only looks up.
using UnityEngine;

public class GooglePlayConnection : MonoBehaviour
{
}

public class GooglePlayManager : MonoBehaviour
{
}
