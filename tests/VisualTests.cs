/*
 * Checks the tween, material, camera and collider components, driving each with Host.Frame or
 * Host.Run and reading back transforms, colours, material properties and recorded Graphics.blits.
 * Several components are expected to remove themselves once their work is done, shown by the
 * component reference comparing equal to null. Rendered builds a MeshRenderer object and sets
 * shared materials only when some are given, so tests that pass none use the renderer's own
 * material.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class VisualTests : EngineTest
{
    static Renderer Rendered(string name, params Material[] materials)
    {
        Renderer renderer = new GameObject(name, typeof(MeshRenderer)).GetComponent<Renderer>();
        if (materials.Length > 0) renderer.sharedMaterials = materials;
        return renderer;
    }

    [Fact]
    public void DelayedAlphaTweenFadesAfterItsDelayWithItsEase()
    {
        Renderer renderer = Rendered("fading");
        DelayedAlphaTween fade = renderer.gameObject.AddComponent<DelayedAlphaTween>();
        fade.endingAlpha = 0.2f;
        fade.delay = 0.5f;
        fade.animationTime = 1;

        // 0.4 is still inside the 0.5 delay, so alpha stays at 1.
        Host.Run(0.4f);
        Assert.Equal(1f, renderer.material.color.a);
        Host.Run(0.6f);
        // easeOutExpo halfway: 1 - 2^-5 of the way.
        Near(1 - 0.8f * (1 - 1 / 32f), renderer.material.color.a);
        // 1.6 in total is past the delay plus the duration, so alpha rests at 0.2.
        Host.Run(0.6f);
        Near(0.2f, renderer.material.color.a, 0.001f);
    }

    [Fact]
    public void DelayedScaleTweenScalesAfterItsDelayWithItsEase()
    {
        DelayedScaleTween grow = new GameObject("growing").AddComponent<DelayedScaleTween>();
        grow.endingScale = new Vector3(2, 3, 1);
        grow.delay = 0.5f;
        grow.animationTime = 1;
        grow.ease = LeanTweenType.linear;

        Host.Run(0.4f);
        Near(Vector3.one, grow.transform.localScale, 0.0001f);
        // Linear, halfway: each axis lies midway from 1 to its target, giving (1.5, 2, 1).
        Host.Run(0.6f);
        Near(new Vector3(1.5f, 2, 1), grow.transform.localScale, 0.03f);
        Host.Run(0.6f);
        Near(new Vector3(2, 3, 1), grow.transform.localScale, 0.0001f);
    }

    [Fact]
    public void ScreenPixelizationTweensItsResolutionBlitsThroughASmallBufferThenRemovesItself()
    {
        GameObject cam = new GameObject("cam", typeof(Camera));
        ScreenPixelization pixels = cam.AddComponent<ScreenPixelization>();
        pixels.mat = new Material();
        pixels.startResolution = 20;
        pixels.endResolution = 4;
        pixels.animateTime = 1;
        pixels.ease = LeanTweenType.linear;

        // Linear from 20 to 4 over 1. At 0.5 the startResolution field, which is tweened in place,
        // is about 12. The range allows for frame steps.
        Host.Run(0.5f);
        Assert.InRange(pixels.startResolution, 11, 13);
        var last = Graphics.blits.Count;
        // The last two blits of a frame go from the 1280×720 screen into a buffer of screen size
        // divided by the resolution (12 gives 106×60), then from that buffer to the screen through
        // mat.
        var toBuffer = Graphics.blits[last - 2];
        var toScreen = Graphics.blits[last - 1];
        Assert.Equal(1280, toBuffer.source.width);
        Assert.Equal(1280 / pixels.startResolution, toBuffer.dest.width);
        Assert.Equal(720 / pixels.startResolution, toBuffer.dest.height);
        Assert.Same(toBuffer.dest, toScreen.source);
        Assert.Null(toScreen.dest);
        Assert.Same(pixels.mat, toScreen.mat);

        Host.Run(0.6f);
        Assert.Equal(4, pixels.startResolution);
        // Once the tween ends at 4, the component is destroyed, and a further frame adds no blits.
        Assert.True(pixels == null);
        int count = Graphics.blits.Count;
        Host.Frame();
        Assert.Equal(count, Graphics.blits.Count);
    }

    [Fact]
    public void PulseColorPulsesTheChosenChannelDownThenUpAndRestoresOnDestroy()
    {
        Material red = new Material(), blue = new Material();
        red.SetColor("_EmissionColor", new Color(1, 0, 0));
        blue.SetColor("_EmissionColor", new Color(0, 0, 0.5f));
        Renderer renderer = Rendered("glow", red, blue);
        RC_PulseColor pulse = renderer.gameObject.AddComponent<RC_PulseColor>();
        pulse.pulseDuration = 1;

        // After the first frame, each material's main emission channel reads 3, even blue's, which
        // started at 0.5.
        Host.Frame();
        Near(3, renderer.materials[0].GetColor("_EmissionColor").r);
        Near(3, renderer.materials[1].GetColor("_EmissionColor").b);
        // Over pulseDuration 1 the value runs 3, 2.5 at 0.5, 2 at 1, then back to 2.5 at 1.5:
        // down, then up.
        Host.Run(0.5f);
        Near(2.5f, renderer.materials[0].GetColor("_EmissionColor").r, 0.03f);
        Host.Run(0.5f);
        Near(2, renderer.materials[0].GetColor("_EmissionColor").r, 0.03f);
        Host.Run(0.5f);
        Near(2.5f, renderer.materials[0].GetColor("_EmissionColor").r, 0.03f);
        // The hue is kept, so blue's red channel stays 0.
        Near(0, renderer.materials[1].GetColor("_EmissionColor").r);

        // Destroying the component puts back the emission colours each material had before
        // pulsing.
        Object.Destroy(pulse);
        Host.Frame();
        Assert.Equal(new Color(1, 0, 0), renderer.materials[0].GetColor("_EmissionColor"));
        Assert.Equal(new Color(0, 0, 0.5f), renderer.materials[1].GetColor("_EmissionColor"));

        Renderer pale = Rendered("pale", red);
        RC_PulseColor saturation = pale.gameObject.AddComponent<RC_PulseColor>();
        // Pulsing saturation on pure red from 1 down to 0. After 1, the colour is near white, so
        // green rises to about 1.
        saturation.pulseTarget = RC_PulseColor.HSBValueType.Saturation;
        saturation.pulseMin = 0;
        saturation.pulseMax = 1;
        Host.Frame();
        Assert.Equal(new Color(1, 0, 0), pale.material.GetColor("_EmissionColor"));
        Host.Run(1);
        Near(1, pale.material.GetColor("_EmissionColor").g, 0.03f);
    }

    [Fact]
    public void RandomMaterialColorPicksAHueWithinTheRangesThenRemovesItself()
    {
        Renderer renderer = Rendered("random");
        RC_RandomMaterialColor random = renderer.gameObject.AddComponent<RC_RandomMaterialColor>();
        random.saturationMin = random.saturationMax = 0.5f;
        random.brightnessMin = 0.6f;
        random.brightnessMax = 0.8f;

        // One frame picks a colour with saturation 0.5 and brightness within 0.6–0.8, then the
        // component removes itself.
        Host.Frame();
        HSBColor picked = HSBColor.FromColor(renderer.material.color);
        Near(0.5f, picked.s);
        Assert.InRange(picked.b, 0.6f, 0.8f);
        Assert.True(random == null);
    }

    [Fact]
    public void MaterialSwitcherSwitchesByIndexAndByNameAndLogsAMiss()
    {
        Material idle = new Material(), hit = new Material();
        Renderer renderer = Rendered("switcher");
        RC_MaterialSwitcher switcher = renderer.gameObject.AddComponent<RC_MaterialSwitcher>();
        switcher.materialStates = new[]
        {
            new RC_MaterialSwitcher.MaterialState { stateName = "idle", stateMaterial = idle },
            new RC_MaterialSwitcher.MaterialState { stateName = "hit", stateMaterial = hit },
        };

        // Index 0's material is applied on the first frame.
        Host.Frame();
        Assert.Same(idle, renderer.sharedMaterial);
        switcher.SetMaterialState(1);
        Assert.Same(hit, renderer.sharedMaterial);
        switcher.SetMaterialState("idle");
        Assert.Same(idle, renderer.sharedMaterial);

        // A bad index or name logs an error and leaves the current material in place.
        switcher.SetMaterialState(2);
        switcher.SetMaterialState("gone");
        Assert.Same(idle, renderer.sharedMaterial);
        Assert.Contains("Error: No MaterialState found at index 2", Debug.messages);
        Assert.Contains("Error: No MaterialState found with name gone", Debug.messages);
    }

    [Fact]
    public void EnableZWriteSetsItOnTheRenderersOwnMaterialThenRemovesItself()
    {
        Material shared = new Material();
        Renderer renderer = Rendered("zwrite", shared);
        RC_EnableZWrite zwrite = renderer.gameObject.AddComponent<RC_EnableZWrite>();

        // _ZWrite is 1 on renderer.material but stays 0 on the shared material passed in.
        Host.Frame();
        Assert.Equal(1, renderer.material.GetInt("_ZWrite"));
        Assert.Equal(0, shared.GetInt("_ZWrite"));
        Assert.True(zwrite == null);
    }

    [Fact]
    public void BoundingCameraGathersPlayersAndFollowsTheChosenFocus()
    {
        Vector3[] spots = { new Vector3(-2, 0, 0), new Vector3(4, 2, 0), new Vector3(4, 0, 0) };
        // Objects tagged Player are gathered as targets without being listed.
        foreach (Vector3 spot in spots)
            new GameObject("player", typeof(BoxCollider2D)) { tag = "Player" }.transform.position = spot;
        RC_BoundingCamera bounding = new GameObject("cam", typeof(Camera)).AddComponent<RC_BoundingCamera>();
        bounding.distance = 20;
        bounding.easingTime = 0.05f;
        bounding.pitch = 10;
        bounding.transform.position = new Vector3(0, 0, -20);

        Host.Run(1);
        Assert.Equal(3, bounding.targets.Count);
        // The default focus is the bounds centre: x from −2 to 4 gives 1, and y from 0 to 2 gives
        // 1. z keeps distance 20, and the x rotation equals pitch 10.
        Near(new Vector3(1, 1, -20), bounding.transform.position, 0.05f);
        Near(10, bounding.transform.eulerAngles.x);

        bounding.focusMode = RC_BoundingCamera.FocusMode.Median;
        Host.Run(1);
        // The expected point is the average of the three positions: x (−2+4+4)/3 = 2 and y
        // (0+2+0)/3 = 2/3.
        Near(new Vector3(2, 2 / 3f, -20), bounding.transform.position, 0.05f);

        bounding.focusMode = RC_BoundingCamera.FocusMode.First;
        Host.Run(1);
        // First follows only the first target, at (−2, 0).
        Near(new Vector3(-2, 0, -20), bounding.transform.position, 0.05f);
    }

    [Fact]
    public void BoundingCameraZoomsOutWhileATargetIsPastTheEdgeAndBackInOnceAllAreInside()
    {
        Transform near = new GameObject("near").transform, far = new GameObject("far").transform;
        far.position = new Vector3(40, 0, 0);
        RC_BoundingCamera bounding = new GameObject("cam", typeof(Camera)).AddComponent<RC_BoundingCamera>();
        // Targets are set directly. A distance of 5 cannot frame a target 40 away.
        bounding.targets = new List<Transform> { near, far };
        bounding.distance = 5;
        bounding.easingTime = 0.05f;
        bounding.transform.position = new Vector3(0, 0, -5);
        Camera cam = bounding.GetComponent<Camera>();

        // The camera backs off past z −20 until both targets lie inside its pixel rect.
        Host.Run(4);
        float z = bounding.transform.position.z;
        Assert.True(z < -20, "zoomed out to " + z);
        Rect screen = cam.pixelRect;
        Assert.True(screen.Contains(cam.WorldToScreenPoint(far.position)) && screen.Contains(cam.WorldToScreenPoint(near.position)));

        // Once both targets are close again, it eases back to its distance of 5.
        far.position = new Vector3(1, 0, 0);
        Host.Run(6);
        Near(-5, bounding.transform.position.z, 0.3f);

        cam.orthographic = true;
        Host.Frame();
        // In orthographic mode the size equals the camera's current distance from z 0.
        Assert.Equal(-bounding.transform.position.z, cam.orthographicSize);
    }

    [Fact]
    public void CameraShakeShakesTheMainCameraOnceThroughTheGameManager()
    {
        // A game manager is present because the shake is expected to reach the MainCamera through
        // it.
        new GameObject("manager", typeof(RC_GameManager));
        GameObject cam = new GameObject("cam", typeof(Camera)) { tag = "MainCamera" };
        cam.transform.position = new Vector3(1, 2, -10);
        RC_CameraShake shake = new GameObject("shaker").AddComponent<RC_CameraShake>();
        shake.autoPlay = true;
        shake.shakeAmount = 1;
        shake.shakeTime = 0.5f;
        shake.shakeAxis = new Vector3(1, 0, 0);

        // Across 20 frames only x may move, along the shake axis (1,0,0). y and z must stay
        // exactly in place.
        float moved = 0;
        for (int i = 0; i < 20; i++)
        {
            Host.Frame();
            moved = Mathf.Max(moved, Mathf.Abs(cam.transform.position.x - 1));
            Near(2, cam.transform.position.y, 0);
            Near(-10, cam.transform.position.z, 0);
        }
        // The shaker has removed itself, and after the shake time the camera is back at its start.
        Assert.True(moved > 0.1f);
        Assert.True(shake == null);
        Host.Run(0.2f);
        Near(new Vector3(1, 2, -10), cam.transform.position, 0);

        // Without autoPlay the component waits through a frame, then shakes on StartShake and
        // removes itself.
        RC_CameraShake onCall = new GameObject("onCall").AddComponent<RC_CameraShake>();
        Host.Frame();
        Assert.True(onCall != null);
        onCall.StartShake();
        Host.Frame();
        Assert.NotEqual(new Vector3(1, 2, -10), cam.transform.position);
        Assert.True(onCall == null);
    }

    [Fact]
    public void AutoBoxColliderTurns3DPhysicsInto2DOrAddsABoxColliderWhenForced()
    {
        // The 3D box's center and size become the 2D offset and size by dropping z, and Continuous
        // detection carries over to Rigidbody2D.
        GameObject crate = new GameObject("crate", typeof(Rigidbody), typeof(BoxCollider));
        crate.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
        crate.GetComponent<BoxCollider>().center = new Vector3(1, 2, 3);
        crate.GetComponent<BoxCollider>().size = new Vector3(4, 5, 6);
        crate.AddComponent<AutoBoxCollider>();
        // An object with no physics still gets a 2D box and a Rigidbody2D set to Discrete.
        GameObject empty = new GameObject("empty", typeof(AutoBoxCollider));
        GameObject forced = new GameObject("forced");
        // force3D is set while inactive so it is in place before the component wakes. It adds a 3D
        // BoxCollider and no 2D parts.
        forced.SetActive(false);
        forced.AddComponent<AutoBoxCollider>().force3D = true;
        forced.SetActive(true);

        Host.Frame();
        Assert.Null(crate.GetComponent<Rigidbody>());
        Assert.Null(crate.GetComponent<BoxCollider>());
        Assert.Equal(new Vector2(1, 2), crate.GetComponent<BoxCollider2D>().offset);
        Assert.Equal(new Vector2(4, 5), crate.GetComponent<BoxCollider2D>().size);
        Assert.Equal(CollisionDetectionMode2D.Continuous, crate.GetComponent<Rigidbody2D>().collisionDetectionMode);
        Assert.NotNull(empty.GetComponent<BoxCollider2D>());
        Assert.Equal(CollisionDetectionMode2D.Discrete, empty.GetComponent<Rigidbody2D>().collisionDetectionMode);
        Assert.NotNull(forced.GetComponent<BoxCollider>());
        Assert.Null(forced.GetComponent<BoxCollider2D>());
        Assert.Null(forced.GetComponent<Rigidbody2D>());
        // Every AutoBoxCollider removes itself after its frame.
        foreach (GameObject g in new[] { crate, empty, forced })
            Assert.Null(g.GetComponent<AutoBoxCollider>());
    }
}
