/// <summary>
/// A row component of a ScrollBox2 list, set up from its data entry.
/// </summary>
public interface ScrollBox2ListItem<T>
{
    void Setup(T data);
}
