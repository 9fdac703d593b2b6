/// <summary>
/// App Store product of an in-app purchase; the row id is the IAP id.
/// </summary>
[System.Serializable]
public class GSIAPDataIOS : GSStaticData<GSIAPDataIOS>
{
    public string productID;
}
