using Core;

/// <summary>
/// The asset bundle manager for the menu, UI and scene bundles (directory "menus").
/// </summary>
public class MenusABM : ABM
{
    public const string NAME = "menus";

    private MenusABM(string url) : base(NAME, url)
    {
    }

    public static ABM Create(string url)
    {
        return ABMs.Add(new MenusABM(url));
    }

    public static ABM Get()
    {
        return ABMs.Get(NAME);
    }
}
