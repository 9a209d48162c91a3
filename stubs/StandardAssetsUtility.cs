// Replacement for the Standard Assets camera helpers (UnityStandardAssets.Utility) that
// RC_PlayerController3D uses: a head bob that follows the step speed, a landing bob, and a
// camera turned back to the point ahead of where it started.
using System;
using System.Collections;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    [Serializable]
    public class CurveControlledBob
    {
        public float horizontalBobRange = 0.1f;
        public float verticalBobRange = 0.1f;

        Vector3 origin;
        float interval = 1, cycle;

        public void Setup(Camera camera, float bobBaseInterval)
        {
            origin = camera.transform.localPosition;
            interval = bobBaseInterval;
            cycle = 0;
        }

        /// <summary>The camera's local position: one sway a cycle and a dip at each step, two a cycle.</summary>
        public Vector3 DoHeadBob(float speed)
        {
            cycle += speed * Time.deltaTime / interval;
            float angle = cycle * 2 * Mathf.PI;
            return origin + new Vector3(Mathf.Sin(angle) * horizontalBobRange, Mathf.Sin(2 * angle) * verticalBobRange, 0);
        }
    }

    [Serializable]
    public class LerpControlledBob
    {
        public float bobDuration = 0.2f;
        public float bobAmount = 0.1f;

        float offset;

        public float Offset() => offset;

        /// <summary>Sinks the offset to bobAmount and brings it back, each over bobDuration.</summary>
        public IEnumerator DoBobCycle()
        {
            for (float t = 0; t < bobDuration; t += Time.deltaTime)
            {
                offset = Mathf.Lerp(0, bobAmount, t / bobDuration);
                yield return null;
            }
            for (float t = 0; t < bobDuration; t += Time.deltaTime)
            {
                offset = Mathf.Lerp(bobAmount, 0, t / bobDuration);
                yield return null;
            }
            offset = 0;
        }
    }

    public class CameraRefocus
    {
        public float focusDistance = 10f;

        readonly Camera camera;
        readonly Transform parent;
        readonly Vector3 origCameraPos;

        public CameraRefocus(Camera camera, Transform parent, Vector3 origCameraPos)
        {
            this.camera = camera;
            this.parent = parent;
            this.origCameraPos = origCameraPos;
        }

        /// <summary>Turns the camera, wherever the bob put it, to the point ahead of its resting place.</summary>
        public void SetFocusPoint()
        {
            Vector3 focus = parent.TransformPoint(origCameraPos) + parent.forward * focusDistance;
            camera.transform.rotation = Quaternion.LookRotation(focus - camera.transform.position, parent.up);
        }
    }
}
