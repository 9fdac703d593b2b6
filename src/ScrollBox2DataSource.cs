/// <summary>
/// One entry of a ScrollBox2 list. ListItemType names the row component that shows it.
/// </summary>
public interface ScrollBox2DataSource
{
    System.Type ListItemType();
}
