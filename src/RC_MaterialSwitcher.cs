/*
 * Swaps the renderer's material among named presets, chosen by array index or by name.
 */
using UnityEngine;

[RequireComponent (typeof(Renderer))]
public class RC_MaterialSwitcher : MonoBehaviour {

	Renderer _renderer;
	public MaterialState[] materialStates;

	[System.Serializable]
	public class MaterialState
	{
		public string stateName = "state";
		public Material stateMaterial;
	}

	// Use this for initialization
	void Start () {
		_renderer = GetComponent<Renderer>();
		// Start applies preset 0, so an empty materialStates array logs an error here.
		SetMaterialState(0);
	}
	
	public void SetMaterialState(int index){
		if(index < materialStates.Length){
			SetMaterial(materialStates[index].stateMaterial);
		} else {
			Debug.LogError("No MaterialState found at index " + index);
		}
	}

	public void SetMaterialState(string stateName){
		// The first state with a matching name wins, so later entries with the same name are never
		// reached.
		foreach(MaterialState state in materialStates){
			if(state.stateName == stateName){
				SetMaterial(state.stateMaterial);
				return;
			}
		}
		Debug.LogError("No MaterialState found with name " + stateName);
	}

	void SetMaterial(Material mat){
		_renderer.material = mat;
	}

}
