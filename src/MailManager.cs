using System.Collections.Generic;

/// <summary>
/// The player's mailbox as last received from the server.
/// </summary>
public static class MailManager
{
    private static List<Mail> s_Mail = new List<Mail>();

    public static List<Mail> GetMail()
    {
        return s_Mail;
    }

    public static void SetMail(List<Mail> mail)
    {
        s_Mail = mail ?? new List<Mail>();
    }
}
