using UnityEngine;

public class PlayOnInput : MonoBehaviour
{
    /// <summary>
    /// A non-empty name must be defined in the Input Manager, because GetButtonDown throws for an
    /// unknown name.
    /// </summary>
    public string input;
    public KeyCode pressedKey = KeyCode.A; // A is the default key if the input field isn't filled

    /// <summary>
    /// An id that matches no sound makes PlaySound throw.
    /// </summary>
    public string sound;
    public GameObject targetGameObject;
    public Transform targetTransform;
    public Vector3 targetVector;

    public Phony.LatchMode latch;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Input behaviour specification. Unity makes you create these to demand player attention
        // so if the player doesn't primarily use an input mapping, they get default A functionality
        if ((input.Length > 0 && Input.GetButtonDown(input)) || (input.Length == 0 && Input.GetKeyDown(pressedKey)))
        {
            // Targets are tried in order: GameObject, then Transform, then targetVector. latch is
            // ignored for the vector.
            if (targetGameObject != null)
            {
                Phony.PlaySound(sound, targetGameObject, latch);
            }
            else if (targetTransform != null)
            {
                Phony.PlaySound(sound, targetTransform, latch);
            }
            else
            {
                Phony.PlaySound(sound, targetVector);
            }
        }
    }
}
