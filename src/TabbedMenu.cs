/*
 * Switches tab pages: ShowTab activates the content of a matching tab and disables its button,
 * while every other tab's content is hidden and its button enabled again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabbedMenu : MonoBehaviour
{
	[System.Serializable]
	public class MenuTab
	{
		public string m_id = "TabName";
		public Button m_button;
		public GameObject m_content;
	}

	public List<MenuTab> tabs = new List<MenuTab>();

	public void HideAllTabs()
	{
		foreach(MenuTab tab in tabs)
		{
			tab.m_button.interactable = true;
			tab.m_content.SetActive(false);
		}
	}

	public void ShowTab(string tabId)
	{
		foreach(MenuTab tab in tabs)
		{
			// Every tab with a matching id is shown, so tabs sharing an id open together, and an
			// id with no match hides them all.
			if(tab.m_id == tabId)
			{
				tab.m_button.interactable = false;
				tab.m_content.SetActive(true);
			}
			else
			{
				tab.m_button.interactable = true;
				tab.m_content.SetActive(false);
			}
		}
	}
}
