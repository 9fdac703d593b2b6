/*
 * News entry whose seen state is stored as a key on the current user. The state is read locally,
 * and marking it seen asks the server to add the key.
 */
using UnityEngine;

[System.Serializable]
public class GSNews : GSEvent<GSNews>
{
    public string scheduleItemID;

    public string rightText;

    public string bottomText;

    public int seenKey;

    public bool seen
    {
        get
        {
            // With no user signed in, the news counts as unseen.
            if (BlitzHelper.currentUser == null) return false;

            return BlitzHelper.currentUser.HasKey(seenKey);
        }
    }

    public void MarkSeen()
    {
        if (BlitzHelper.currentUser == null) return;

        // The server is called only when the key is missing, so repeated calls add nothing.
        if (!BlitzHelper.currentUser.HasKey(seenKey))
        {
            ServerManager.Instance.SendMSG_addKey(seenKey, false);
        }
    }
}
