/*
 * Builds one entry of a server list. The factory loads the prefab, stores the server name,
 * address, asset location, JSON location and analytics location in the clone's private fields, and
 * shows the server name.
 */
using UnityEngine;
using UnityEngine.UI;

public class listItem_ServerChoice : MonoBehaviour
{
	public Text m_TxtServerName;

	string m_ServerName;
	string m_ServerAddress;
	string m_AssetLoc;
	string m_JsonLoc;
	string m_AnalyticsAddress;

	public static listItem_ServerChoice Instantiate(string serverName, string serverAddress, string assetLoc, string jsonLoc, string analyticsServer)
	{
		listItem_ServerChoice item = Instantiate(Resources.Load<listItem_ServerChoice>("UI/Listitems/listItem_ServerChoice"));

		item.m_ServerName = serverName;
		item.m_ServerAddress = serverAddress;

		// Only the name is shown on screen; the other values stay in private fields of the clone.
		item.m_TxtServerName.text = serverName;
		item.m_AssetLoc = assetLoc;
		item.m_JsonLoc = jsonLoc;
		item.m_AnalyticsAddress = analyticsServer;

		return item;
	}

	public void ButtonSelected()
	{
	}
}
