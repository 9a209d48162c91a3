/*
 * Pixelates the camera image by shrinking it by startResolution into a point-filtered temporary
 * texture and stretching it back, optionally through mat. When animate is set, LeanTween eases
 * startResolution toward endResolution over animateTime and then removes this component, which
 * ends the effect.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
[AddComponentMenu("Recourse/Image Effects/Pixelization")]
public class ScreenPixelization : MonoBehaviour
{

    public Material  mat;

    [Range(1, 100)]
    public int       startResolution = 25;
    
    public bool      animate = true;
    public LeanTweenType ease = LeanTweenType.easeInExpo;
    public float     animateTime = 3;

    [Range(1, 100)]
    public int       endResolution = 1;

    void Start () 
    {
        if(animate)
        {
            // The tween value is truncated to int on each update, so the image sharpens in whole
            // divisor steps.
            LeanTween.value(startResolution, endResolution, animateTime).setOnUpdate((float value) => 
            {
                startResolution = (int)value;
            }).setOnComplete(() => 
            {
                ResolutionComplete();
            }).setEase(ease);
        }
    }

    void UpdateResolution(float value)
    {
        startResolution = (int)value;
    }

    void ResolutionComplete()
    {
        Destroy(this);
    }

    // Postprocess the image
    void OnRenderImage (RenderTexture source, RenderTexture destination)
    {
        // Integer division: a 1920x1080 source at 25 gives a 76x43 buffer, while 1 keeps full
        // size.
        int newWidth  = source.width / startResolution;
        int newHeight = source.height / startResolution;

        RenderTexture pixelBuffer = RenderTexture.GetTemporary(newWidth, newHeight);
        pixelBuffer.filterMode = FilterMode.Point;

        Graphics.Blit(source, pixelBuffer);

        if(mat)
        {
            Graphics.Blit(pixelBuffer, destination, mat);
        }
        else
        {
            Graphics.Blit(pixelBuffer, destination);
        }

        RenderTexture.ReleaseTemporary(pixelBuffer);
    }
}
