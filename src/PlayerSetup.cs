/*
 * Sets four player slots (keyboard first, the rest CPU) and lets one controller at a time take the
 * join menu by pressing button 7. While that controller holds focus, releasing button 4 or 5 moves
 * the menu highlight back or forward. Holding both sends Select with the controller's name and
 * frees focus for another pad.
 */
using UnityEngine;

public class PlayerSetup : MonoBehaviour {

	public GameObject joinMenu;

	public enum PlayerMode {
		Keyboard,
		Controller,
		CPU
	};

	public PlayerMode[] players = new PlayerMode[4];

	string whoHasFocus;

	void Start()
	{
		players[0] = PlayerMode.Keyboard;
		players[1] = players[2] = players[3] = PlayerMode.CPU;
		DetectControllers.Poll();

		Debug.Log(DetectControllers.controllers.Length + " controllers are present.");
	}

	void Update () {

		if(whoHasFocus == null)
		{
			// JoystickButton7 fires for any pad, and the numbered checks then find which one. The
			// menu opens even when none of the four matched.
			if(Input.GetKeyDown (KeyCode.JoystickButton7))
			{
				if(Input.GetKeyDown(KeyCode.Joystick1Button7))
				{
					Debug.Log("C1 join");
					whoHasFocus = "Joystick1";
				}
				else if(Input.GetKeyDown(KeyCode.Joystick2Button7))
				{
					Debug.Log("C2 join");
					whoHasFocus = "Joystick2";
				}
				else if(Input.GetKeyDown(KeyCode.Joystick3Button7))
				{
					Debug.Log("C3 join");
					whoHasFocus = "Joystick3";
				}
				else if(Input.GetKeyDown(KeyCode.Joystick4Button7))
				{
					Debug.Log("C4 join");
					whoHasFocus = "Joystick4";
				}
				else
					Debug.LogError("Support for 1 to 4 players only.");


				joinMenu.SetActive(true);
			}
		}
		else
		{
			// whoHasFocus holds a prefix such as Joystick2, so appending Button4 parses to the
			// KeyCode Joystick2Button4.
			KeyCode l1 = (KeyCode) System.Enum.Parse(typeof(KeyCode), whoHasFocus + "Button4");
			KeyCode r1 = (KeyCode) System.Enum.Parse(typeof(KeyCode), whoHasFocus + "Button5");

			// Both buttons are tested as held, while single presses act on release, so pressing
			// both does not also step the highlight.
			if(Input.GetKey(l1) && Input.GetKey(r1))
			{
				joinMenu.BroadcastMessage("Select", whoHasFocus);
				Debug.Log(whoHasFocus + " relinquished focus");
				whoHasFocus = null;
			}
			else if(Input.GetKeyUp(l1))
				joinMenu.BroadcastMessage("HighlightPrev");
			else if(Input.GetKeyUp(r1))
				joinMenu.BroadcastMessage("HighlightNext");
				
			
		}
		
	}

	void DebugInputs()
	{
		string message = string.Empty;
		foreach(KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
		{
			if(Input.GetKeyDown(key))
			{
				message += key + "; ";
			}
		}

		if(message != string.Empty)
			Debug.Log(message);
	}

	/// <summary>
	/// Joins each slot's mode name with a trailing separator, such as Keyboard; CPU; CPU; CPU; for
	/// the default setup.
	/// </summary>
	string Modes()
	{
		string result = string.Empty;

		foreach(PlayerMode player in players)
			result += player + "; ";
		
		return result;
	}
	
}
