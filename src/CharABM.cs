using Core;

/// <summary>
/// The asset bundle manager for the character bundles (directory "chars").
/// </summary>
public class CharABM : ABM
{
    public const string NAME = "chars";

    private CharABM(string url) : base(NAME, url)
    {
    }

    public static ABM Create(string url)
    {
        return ABMs.Add(new CharABM(url));
    }

    public static ABM Get()
    {
        return ABMs.Get(NAME);
    }
}
