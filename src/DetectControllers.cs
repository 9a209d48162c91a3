/*
 * Caches the joystick names Unity reports; Poll returns true on its first call and whenever that
 * list changes.
 */
using UnityEngine;
using System.Linq;

public static class DetectControllers {

	public static string[] controllers;

	public static bool Poll()
	{
		string[] current = Input.GetJoystickNames();
		if(controllers != null && controllers.SequenceEqual(current))
			return false;

		controllers = current;
		return true;
	}

}
