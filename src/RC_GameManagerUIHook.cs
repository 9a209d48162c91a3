/*
 * Exposes the RC_GameManager singleton's scene and save operations as instance methods, so UI
 * events set in the inspector can call them.
 */
using UnityEngine;
using UnityEngine.UI;

public class RC_GameManagerUIHook : MonoBehaviour {

	public void ReloadScene (){
		RC_GameManager.instance.ReloadScene ();
	}

	public void LoadScene(string sceneName){
		RC_GameManager.instance.LoadScene (sceneName);
	}
	
	public void UnloadScene(string sceneName){
		RC_GameManager.instance.UnloadScene (sceneName);
	}

	public void SaveData(){
		RC_GameManager.instance.SaveData ();
	}

	public void LoadData(){
		RC_GameManager.instance.LoadData ();
	}

}
