/*
 * Forwards the Dropdown's selected index to an inspector-assigned int event each time the value
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Dropdown))]
public class RC_DropdownValueToObject : MonoBehaviour {

	[SerializeField]
	public DynamicIntEvent targetFuntion; 

	private Dropdown dropdown;

	void Awake () {

		// Creates an empty event when none was serialized, so SendDropdownValue always has an
		// object to invoke.
		if (targetFuntion == null)
			targetFuntion = new DynamicIntEvent();

	}

	void Start () {
		dropdown = GetComponent<Dropdown>();
		dropdown.onValueChanged.AddListener((a) => {
			SendDropdownValue(dropdown);
		});
	}

	/// <summary>
	/// Clears every listener on the dropdown, including any added elsewhere.
	/// </summary>
	void OnDestroy () {
		dropdown.onValueChanged.RemoveAllListeners();
	}

	void SendDropdownValue(Dropdown target)
	{
		targetFuntion.Invoke (target.value);
	}

	[System.Serializable]
	public class DynamicIntEvent : UnityEvent<int> { }
}
