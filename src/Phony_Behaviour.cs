/*
 * Two inspector components route Unity's lifecycle, visibility, physics and mouse callbacks to the
 * Phony manager. PhonyEvent plays a sound for each enabled flag; it looks the sound up by
 * referenceSound when that is set and otherwise plays its own uniqueSound settings. Looping sounds
 * started by a trigger are remembered, so the matching trigger exit can end them after their
 * current pass. PhonyMusicEvent calls PlayChannel with referenceTrack for each enabled event, so
 * every event cross-fades to that one track.
 */
using UnityEngine;

/// <summary>
/// Each boolean flag opts one Unity callback into playing the configured sound, and any number of
/// flags can be set at once.
/// </summary>
[AddComponentMenu("Audio/Sound Event")]
public class PhonyEvent : MonoBehaviour
{
    /// <summary>
    /// When set, the sound is looked up by this id in Phony's library and an unknown id throws;
    /// when empty, uniqueSound is played as configured here.
    /// </summary>
    public string referenceSound;
    public Phony.PhonySound uniqueSound;

    /// <summary>
    /// Used by every callback except OnDisable and OnDestroy, which play at a fixed position.
    /// </summary>
    public Phony.LatchMode latch;

    /// <summary>
    /// The looping sound most recently started by a trigger enter, kept so trigger exit can turn
    /// its loop off; a second enter before an exit replaces it.
    /// </summary>
    GameObject soundObject;

    public bool onEnable;
    public bool onDisable;
    public bool onVisible;
    public bool onInvisible;
    public bool onDestroyed;
    public bool onCollision;
    public bool onTrigger;

    public bool onMouseDown;
    public bool onMouseUp;
    public bool onMouseEnter;
    public bool onMouseLeave;

    private void OnEnable()
    {
        if (onEnable)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    /// <summary>
    /// Plays at the current position instead of latching: a Child sound parented to an object being
    /// disabled would be deactivated along with it.
    /// </summary>
    private void OnDisable()
    {
        if (onDisable)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform.position);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform.position);
            }
        }
    }

    private void OnBecameVisible()
    {
        if (onVisible)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    private void OnBecameInvisible()
    {
        if (onInvisible)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    /// <summary>
    /// Plays at a fixed position, as OnDisable does, because a sound parented to this object would
    /// be destroyed with it.
    /// </summary>
    private void OnDestroy()
    {
        if (onDestroyed)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform.position);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform.position);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (onCollision)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    /// <summary>
    /// The 2D collision callback shares the onCollision flag with the 3D one.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (onCollision)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    /// <summary>
    /// Only looping sounds keep the returned object, because a one-shot ends by itself and
    /// Phony.Update cleans it up. FindSound returns null for an unknown id, so reading loop here
    /// needs referenceSound to name an existing sound.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (onTrigger)
        {
            if (referenceSound != string.Empty)
            {
                if (Phony.FindSound(referenceSound).loop)
                {
                    soundObject = Phony.PlaySound(referenceSound, transform, latch);
                }
                else
                {
                    Phony.PlaySound(referenceSound, transform, latch);
                }
            }
            else
            {
                if (uniqueSound.loop)
                {
                    soundObject = Phony.PlaySound(uniqueSound, transform, latch);
                }
                else
                {
                    Phony.PlaySound(uniqueSound, transform, latch);
                }
            }
        }
    }

    /// <summary>
    /// Turning loop off lets the current pass finish; the source then stops and Phony.Update
    /// destroys its object. Clearing the reference means a later exit does nothing until a new
    /// looping enter.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        if (onTrigger)
        {
            if (soundObject != null)
            {
                soundObject.GetComponent<AudioSource>().loop = false;
                soundObject = null;
            }
        }
    }

    /// <summary>
    /// Mirrors OnTriggerEnter for 2D colliders and shares the same soundObject slot, so exits from
    /// either kind end the remembered loop.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (onTrigger)
        {
            if (referenceSound != string.Empty)
            {
                if (Phony.FindSound(referenceSound).loop)
                {
                    soundObject = Phony.PlaySound(referenceSound, transform, latch);
                }
                else
                {
                    Phony.PlaySound(referenceSound, transform, latch);
                }
            }
            else
            {
                if (uniqueSound.loop)
                {
                    soundObject = Phony.PlaySound(uniqueSound, transform, latch);
                }
                else
                {
                    Phony.PlaySound(uniqueSound, transform, latch);
                }
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (onTrigger)
        {
            if (soundObject != null)
            {
                soundObject.GetComponent<AudioSource>().loop = false;
                soundObject = null;
            }
        }
    }

    /// <summary>
    /// Unity raises the OnMouse callbacks only for objects that have a collider.
    /// </summary>
    private void OnMouseDown()
    {
        if (onMouseDown)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    private void OnMouseUp()
    {
        if (onMouseUp)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    private void OnMouseEnter()
    {
        if (onMouseEnter)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }

    /// <summary>
    /// Unity's exit callback is gated by the onMouseLeave flag.
    /// </summary>
    private void OnMouseExit()
    {
        if (onMouseLeave)
        {
            if (referenceSound != string.Empty)
            {
                Phony.PlaySound(referenceSound, transform, latch);
            }
            else
            {
                Phony.PlaySound(uniqueSound, transform, latch);
            }
        }
    }
}

/// <summary>
/// Each flag opts one callback into switching music. Every enabled callback calls PlayChannel with
/// referenceTrack, which fades out the other playing channels over the channel fade time, and an
/// empty referenceTrack makes each callback do nothing.
/// </summary>
[AddComponentMenu("Audio/Music Event")]
public class PhonyMusicEvent : MonoBehaviour
{
    /// <summary>
    /// Must be an id in Phony.music; PlayChannel registers a channel for it on first use and reuses
    /// that channel afterwards.
    /// </summary>
    public string referenceTrack;
    public Phony.PhonyTrack uniqueTrack;

    public bool onEnable;
    public bool onDisable;
    public bool onVisible;
    public bool onInvisible;
    public bool onDestroyed;
    public bool onCollisionEnter;
    public bool onCollisionExit;
    public bool onTriggerEnter;
    public bool onTriggerExit;

    private void OnEnable()
    {
        if (onEnable)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnDisable()
    {
        if (onDisable)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnBecameVisible()
    {
        if (onVisible)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnBecameInvisible()
    {
        if (onInvisible)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    /// <summary>
    /// PlayChannel only starts a fade on channels that live under the Phony instance, so music
    /// switched here keeps playing after this object is gone.
    /// </summary>
    private void OnDestroy()
    {
        if (onDestroyed)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (onCollisionEnter)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    /// <summary>
    /// Exit events switch to the same track as enter events, because each component has only one
    /// track.
    /// </summary>
    private void OnCollisionExit(Collision collision)
    {
        if (onCollisionExit)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    /// <summary>
    /// The 2D callbacks share the 3D flags, so one flag covers both physics systems.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (onCollisionEnter)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        if (onCollisionExit)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (onTriggerEnter)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (onTriggerExit)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (onTriggerEnter)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (onTriggerExit)
        {
            if (referenceTrack != string.Empty)
            {
                Phony.PlayChannel(referenceTrack);
            }
        }
    }


}
