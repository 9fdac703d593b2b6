/// <summary>
/// One letter in the player's mailbox; a scheduled Mail event (GSSchedule.EventType.Mail) is a letter
/// from its own table, shown in its event menu.
/// </summary>
public class Mail : GSEventSchedulable<Mail>
{
    public const int MYSTERIOUS_LETTER_ID = 1;

    public int mailID;
    public long readTS;
}
