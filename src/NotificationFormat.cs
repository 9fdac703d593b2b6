/// <summary>
/// How a device notification is laid out.
/// </summary>
public enum NotificationFormat
{
    Default,
    BigText,
    BigPicture
}
