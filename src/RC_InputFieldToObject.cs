/*
 * Passes the InputField's text to an inspector-assigned string event when editing ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(InputField))]
public class RC_InputFieldToObject : MonoBehaviour {

	[SerializeField]
	public DynamicStringEvent targetValue; 

	private InputField input;

	void Awake () {

		// An empty event stands in when none was serialized, so UpdateInput can always invoke it.
		if (targetValue == null)
			targetValue = new DynamicStringEvent();

	}

	void Start () {
		input = GetComponent<InputField>();
		input.onEndEdit.AddListener((a) => {
			UpdateInput(input);
		});
	}

	/// <summary>
	/// Removes all onEndEdit listeners, not only the one from Start.
	/// </summary>
	void OnDestroy () {
		input.onEndEdit.RemoveAllListeners();
	}

	void UpdateInput(InputField target)
	{
		targetValue.Invoke (target.text);

	}

	[System.Serializable]
	public class DynamicStringEvent : UnityEvent<string> { }
}
