/*
 * Logs incoming messages that contain a comma, and logs whether a connection succeeded or failed.
 */
using UnityEngine;

public class ArduinoListener : MonoBehaviour {

    void OnMessageArrived(string msg)
    {
		// Null messages and messages without a comma are dropped silently, so "a,b" is logged but
		// "ab" is not.
		if (msg == null || !msg.Contains(",")){
			return;
		}
        Debug.Log("Message arrived: " + msg);
    }

    void OnConnectionEvent(bool success)
    {
        if (success)
            Debug.Log("Connection established");
        else
            Debug.Log("Connection attempt failed or disconnection detected");
    }
}
