/*
 * Collects floating battle texts and shows them either at once or when their queue is triggered,
 * where showing writes the style and text to the Unity log. QueueWorldText appends to the list for
 * a queueID, creating it on first use. TriggerQueue takes that list out and shows its entries in
 * the order they were queued, so triggering the same ID again shows nothing until new texts
 * arrive.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Floating battle text. Queued texts wait in their queue (one per unit and hit) until
/// TriggerQueue shows them; started texts show at once. Shown texts are logged.
/// </summary>
public static class BattleTextManager
{
    class WorldText
    {
        public Vector3 position;
        public string style;
        public string text;
        public int hitNumber;
        public string icon;
    }

    /// <summary>
    /// A list exists for an ID only from its first queued text until TriggerQueue takes it out.
    /// </summary>
    static Dictionary<int, List<WorldText>> s_Queues = new Dictionary<int, List<WorldText>>();

    public static void QueueWorldText(Vector3 position, string style, string text, int queueID, int hitNumber, string icon = null)
    {
        if (!s_Queues.ContainsKey(queueID))
        {
            s_Queues[queueID] = new List<WorldText>();
        }
        s_Queues[queueID].Add(new WorldText { position = position, style = style, text = text, hitNumber = hitNumber, icon = icon });
    }

    public static void StartWorldText(Vector3 position, string style, string text, int queueID, int hitNumber)
    {
        Show(new WorldText { position = position, style = style, text = text, hitNumber = hitNumber });
    }

    public static void TriggerQueue(int queueID)
    {
        List<WorldText> queue;
        if (!s_Queues.TryGetValue(queueID, out queue))
        {
            return;
        }
        // Removing the list before showing means texts queued under this ID afterwards start a new
        // list instead of joining this batch.
        s_Queues.Remove(queueID);
        foreach (WorldText worldText in queue)
        {
            Show(worldText);
        }
    }

    static void Show(WorldText worldText)
    {
        Debug.Log("Battle text (" + worldText.style + "): " + worldText.text);
    }
}
