/// <summary>
/// One letter in the player's mailbox.
/// </summary>
public class Mail
{
    public const int MYSTERIOUS_LETTER_ID = 1;

    public int mailID;
    public long readTS;
}
