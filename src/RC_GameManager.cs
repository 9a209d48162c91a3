using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the game state, which Escape toggles between Playing and Paused, and handles scenes, camera
/// shakes and saving. The last instance to wake becomes instance and is kept across scene loads.
/// </summary>
public class RC_GameManager : MonoBehaviour
{
    public static RC_GameManager instance;

    public enum GameState { Playing, Paused }

    public delegate void GameStateChange(GameState current, GameState next);
    /// <summary>
    /// Raised before the state changes, with the state being left and the one being entered.
    /// </summary>
    public static event GameStateChange OnGameStateChanged;

    const string SaveFileName = "gamemanager.json";

    private GameState _currentGameState = GameState.Playing;

    public GameState CurrentGameState
    {
        get { return _currentGameState; }
        private set
        {
            if (value == _currentGameState)
                return;

            if (OnGameStateChanged != null)
                OnGameStateChanged(_currentGameState, value);

            _currentGameState = value;
        }
    }

    /// <summary>
    /// What SaveData writes and LoadData reads.
    /// </summary>
    [System.Serializable]
    public class SaveState
    {
        public string sceneName;
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CurrentGameState = CurrentGameState == GameState.Playing ? GameState.Paused : GameState.Playing;
        }
    }

    /// <summary>
    /// Moves Camera.main along axis by up to amount, fading out over time seconds, then puts it back.
    /// </summary>
    public static void ShakeCamera(float amount, float time, Vector3 axis)
    {
        instance.StartCoroutine(Shake(Camera.main.transform, amount, time, axis));
    }

    static IEnumerator Shake(Transform cam, float amount, float time, Vector3 axis)
    {
        Vector3 origin = cam.localPosition;

        for (float elapsed = 0; elapsed < time; elapsed += Time.deltaTime)
        {
            float strength = amount * (1 - elapsed / time);
            Vector3 offset = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * strength;
            cam.localPosition = origin + Vector3.Scale(offset, axis);
            yield return null;
        }

        cam.localPosition = origin;
    }

    public void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void UnloadScene(string sceneName)
    {
        SceneManager.UnloadSceneAsync(sceneName);
    }

    string SavePath()
    {
        return Path.Combine(Application.persistentDataPath, SaveFileName);
    }

    public void SaveData()
    {
        SaveState state = new SaveState();
        state.sceneName = SceneManager.GetActiveScene().name;

        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath(), JsonUtility.ToJson(state));
    }

    /// <summary>
    /// Loads the saved scene. With nothing saved, only a warning is logged.
    /// </summary>
    public void LoadData()
    {
        if (!File.Exists(SavePath()))
        {
            Debug.LogWarning("No saved data found at " + SavePath());
            return;
        }

        SaveState state = JsonUtility.FromJson<SaveState>(File.ReadAllText(SavePath()));
        LoadScene(state.sceneName);
    }
}
