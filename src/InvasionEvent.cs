/// <summary>
/// A scheduled invasion event: waves of event battles (their banners are GSInvasionEvent rows).
/// </summary>
[System.Serializable]
public class InvasionEvent : GSEventSchedulable<InvasionEvent>
{
}
