/// <summary>
/// The endpoints reply: where the game server, asset bundles, JSON data and analytics are, and the
/// environment's name.
/// </summary>
public class EndpointsObject
{
    public string gameServer;
    public string assetBundleLocation;
    public string jsonLocation;
    public string enviroment;
    public string analyticsServer;
}
