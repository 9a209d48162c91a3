/*
 * Declares a MonoBehaviour with no members, so attaching it adds nothing.
 */
using UnityEngine;
using System.IO.Ports;

public class ArduinoFinder : MonoBehaviour {

}
