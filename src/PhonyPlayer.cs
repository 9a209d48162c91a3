/*
 * Plays its AudioSource once a clip appears, registers it with Phony for cleanup and removes
 * itself; a zero pitch destroys the whole object.
 */
using UnityEngine;

public class PhonyPlayer : MonoBehaviour
{
    void Start()
    {
        Refresh();
    }

    private void Update()
    {
        Refresh();
    }

    private void Refresh()
    {
        AudioSource src = GetComponent<AudioSource>();
        if (src.clip != null)
        {
            src.Play();
            Phony.ManageSound(src);
            Destroy(this);
        }

        if (src.pitch == 0f)
        {
            Destroy(gameObject);
        }
    }
}
