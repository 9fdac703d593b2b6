/// <summary>
/// A menu that sets up the village's top bar when it opens.
/// </summary>
public interface IGameMenu
{
    void ChangeTopConfig();
}
