/// <summary>
/// Google Play product of an in-app purchase; the row id is the IAP id.
/// </summary>
[System.Serializable]
public class GSIAPDataAndroid : GSStaticData<GSIAPDataAndroid>
{
    public string productID;
}
