/*
 * On Start, runs one delayed and eased LeanTween scale of this object.
 */
using UnityEngine;

public class DelayedScaleTween : MonoBehaviour {
    /// <summary>
    /// The default of zero shrinks the object to nothing.
    /// </summary>
    public Vector3 endingScale = Vector3.zero;
    public float animationTime = 2.0f;
    public float delay = 5.0f;
    public LeanTweenType ease = LeanTweenType.easeOutExpo;

    private void Start() {
        LeanTween.scale(gameObject,endingScale,animationTime).setDelay(delay).setEase(ease);
    }
}
