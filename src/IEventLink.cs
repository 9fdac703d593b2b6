/// <summary>
/// A widget inside an EventMenu that shows a linked event. EventMenu hands it every linked event
/// whose runtime type equals eventType, then updates it every frame.
/// </summary>
public interface IEventLink
{
    System.Type eventType { get; }

    void SetupLinkObject(ISchedulable linkedEvent);
    void UpdateLinkObject();
}
