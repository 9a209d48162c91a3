/*
 * Runs Host time forward for five small components: rotation, circular motion, upright
 * orientation, following a target, and timed destruction. It compares the resulting rotations,
 * positions and destroyed states within tolerances.
 */
using UnityEngine;
using Xunit;

public class FoundationTests : EngineTest
{
    [Fact]
    public void RotateObjectTurnsAboutItsAxisAtSpeedDegreesASecond()
    {
        RotateObject rotate = new GameObject("spinner").AddComponent<RotateObject>();
        rotate.transform.position = new Vector3(3, 1, 0);
        rotate.axis = Vector3.up;
        rotate.speed = 90;
        // A RotateObject left at its defaults must not turn: its rotation stays identity, with w =
        // 1.
        Transform still = new GameObject("still").AddComponent<RotateObject>().transform;

        Host.Run(1);
        Near(1, still.rotation.w, 1e-5f);

        // 90 degrees a second for 1 s gives y ≈ 90, while the position stays fixed.
        Near(90, rotate.transform.eulerAngles.y, 0.5f);
        Near(new Vector3(3, 1, 0), rotate.transform.position);
    }

    [Fact]
    public void MotionTestCirclesItsStartInXZ()
    {
        MotionTest motion = new GameObject("mover").AddComponent<MotionTest>();
        motion.transform.position = new Vector3(1, 3, 5);
        motion.rate = 2;
        motion.amplitude = 2;

        Frames(37);

        // Checked against Time.time, so the frame length does not matter. The path is a circle of
        // radius 2 around (1, 3, 5): sine on x, cosine on z, and y unchanged.
        Vector3 p = motion.transform.position;
        Near(1 + Mathf.Sin(Time.time * 2) * 2, p.x);
        Near(5 + Mathf.Cos(Time.time * 2) * 2, p.z);
        Near(3, p.y);
    }

    [Fact]
    public void KeepUprightRebuildsRotationFromForwardAndUp()
    {
        KeepUpright upright = new GameObject("upright").AddComponent<KeepUpright>();
        upright.forward = Vector3.right;
        upright.transform.rotation = Quaternion.Euler(30, 60, 45);

        Host.Frame();

        // Whatever the starting rotation, forward becomes the set forward and up becomes world up.
        Near(Vector3.right, upright.transform.forward);
        Near(Vector3.up, upright.transform.up);
    }

    [Fact]
    public void MimeFollowsItsTargetAndRemovesItselfWhenTheTargetIsGone()
    {
        GameObject target = new GameObject("target");
        Mime mime = new GameObject("mime").AddComponent<Mime>();
        mime.target = target.transform;

        target.transform.position = new Vector3(4, 2, 1);
        Host.Frame();
        Near(new Vector3(4, 2, 1), mime.transform.position);

        // Once the target is destroyed, the Mime component must be gone while its GameObject stays
        // at the last followed position.
        Object.Destroy(target);
        Frames(2);

        Assert.True(mime == null);
        Assert.False(mime.gameObject == null);
        Near(new Vector3(4, 2, 1), mime.transform.position);
    }

    [Fact]
    public void TimedDestroyDestroysAfterTimeOutWithChildrenDestroyedOrDetached()
    {
        TimedDestroy timed = new GameObject("timed").AddComponent<TimedDestroy>();
        GameObject child = new GameObject("child");
        child.transform.SetParent(timed.transform);
        timed.timeOut = 0.5f;

        TimedDestroy detaching = new GameObject("detaching").AddComponent<TimedDestroy>();
        GameObject kept = new GameObject("kept");
        kept.transform.SetParent(detaching.transform);
        detaching.timeOut = 0.5f;
        detaching.destroyChildren = false;
        detaching.detachChildren = true;

        // Both objects still exist at 0.4 s. By 0.6 s, past the 0.5 s timeout, the first is
        // destroyed together with its child, and the second is destroyed with its child detached
        // to the root.
        Host.Run(0.4f);
        Assert.True(timed.gameObject && detaching.gameObject);

        Host.Run(0.2f);
        Assert.True(timed.gameObject == null && child == null);
        Assert.True(detaching.gameObject == null);
        Assert.True(kept != null && kept.transform.parent == null);
    }
}
