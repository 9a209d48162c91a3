using UnityEngine;

public class DelayedAlphaTween : MonoBehaviour {
    /// <summary>
    /// Left at its default of 0, the object fades to fully transparent.
    /// </summary>
    public float endingAlpha;              // Ending alpha transparency variable.
    public float animationTime = 2.0f;     // The length of time, in seconds, that it takes for the Alpha Transparency to change.
    public float delay = 5.0f;             // The delay before the fade starts.

    public LeanTweenType ease = LeanTweenType.easeOutExpo;

    private void Start() {
        // The delay counts from this component's Start, not from scene load.
        LeanTween.alpha(gameObject, endingAlpha, animationTime).setDelay(delay).setEase(ease); // The Lean Tweening Magic :^)
    }
}
