/*
 * Tracks the selected button in a child menu and steps the selection along each button's explicit
 * navigation links. PlayerSetup calls HighlightNext, HighlightPrev and Select through
 * BroadcastMessage.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuInterface : MonoBehaviour {

	Button[] buttons;
	Button active;

	void OnEnable ()
	{
		buttons = GetComponentsInChildren<Button>();
		active = GetFirstEnabled();
		active.Select();
	}

	void Update () {
	
	}

	void HighlightNext()
	{
		// The right link is preferred over down, and stepping repeats until it lands on an
		// interactable button.
		do{
			Button candidate;
		if(active.navigation.selectOnRight != null)
			candidate = (Button)active.navigation.selectOnRight;
		else
			candidate = (Button)active.navigation.selectOnDown;
			candidate.Select();
			active = candidate;
		} while(!active.interactable);
	}

	void HighlightPrev()
	{
		do{
			Button candidate;
		if(active.navigation.selectOnLeft != null)
			candidate = (Button)active.navigation.selectOnLeft;
		else
			candidate = (Button)active.navigation.selectOnUp;
			candidate.Select();
			active = candidate;
		} while(!active.interactable);
	}

	/// <summary>
	/// Hiding the menu means OnEnable reselects the first interactable button the next time it is
	/// shown.
	/// </summary>
	void Select(string who)
	{
		active.onClick.Invoke();
		Debug.Log("Bind " + active.name + " to " + who);
		gameObject.SetActive(false);
	}

	Button GetFirstEnabled()
	{
		foreach(var button in buttons)
		{
			if(button.interactable)
				return button;
		}

		return null;
	}

}
