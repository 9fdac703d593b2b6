// Stand-in for the Pushwoosh push-notification plug-in: its components, which the game only looks up.
using UnityEngine;

public class Pushwoosh : MonoBehaviour
{
}

public class PushNotificationsIOS : MonoBehaviour
{
}

public class PushNotificationsAndroid : MonoBehaviour
{
}
