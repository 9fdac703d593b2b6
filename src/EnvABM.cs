using Core;

/// <summary>
/// The asset bundle manager for the environment bundles (directory "env").
/// </summary>
public class EnvABM : ABM
{
    public const string NAME = "env";

    private EnvABM(string url) : base(NAME, url)
    {
    }

    public static ABM Create(string url)
    {
        return ABMs.Add(new EnvABM(url));
    }
}
