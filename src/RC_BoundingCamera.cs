/*
 * Moves a camera each frame toward a focal point taken from the targets: their bounding-box
 * centre, their mean position or the first target, as focusMode picks. PerformZoomLogic then
 * changes addedBuffer from where the targets land on screen, and that buffer shifts the focal
 * depth before SmoothDamp eases the camera toward it, distance units behind. Rotation is fixed to
 * pitch around x.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class RC_BoundingCamera : MonoBehaviour
{
    public List<Transform> targets = new List<Transform>();
    public float distance = 3f;
    public float pitch = 0f;

    public enum FocusMode
    {
        BoundingBox,
        Median,
        First
    };

    public FocusMode focusMode = FocusMode.BoundingBox;

    public float easingTime;

    /// <summary>
    /// SmoothDamp velocity for each axis, carried between frames through ref.
    /// </summary>
    float velX;
    float velY;
    float velZ;

    Vector3 focalPoint;

    Camera cam;

    void Start()
    {
        // Filled once from Player-tagged objects if empty; BoundingBox and First index targets[0],
        // so at least one target is needed.
        if (targets.Count <= 0)
        {
            GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
            foreach (GameObject p in players)
            {
                targets.Add(p.transform);
            }
        }
        cam = GetComponent<Camera>();
    }


    void Update()
    {
        focalPoint = Vector3.zero;

        if (focusMode == FocusMode.BoundingBox)
        {
            float minX = targets[0].position.x;
            float maxX = targets[0].position.x;
            float minY = targets[0].position.y;
            float maxY = targets[0].position.y;
            float minZ = targets[0].position.z;
            float maxZ = targets[0].position.z;

            foreach (Transform t in targets)
            {
                Vector3 worldPos = t.position;
                if (minX > worldPos.x) minX = worldPos.x;
                if (maxX < worldPos.x) maxX = worldPos.x;

                if (minY > worldPos.y) minY = worldPos.y;
                if (maxY < worldPos.y) maxY = worldPos.y;

                if (minZ > worldPos.z) minZ = worldPos.z;
                if (maxZ < worldPos.z) maxZ = worldPos.z;
            }

            // Targets at x = -2 and x = 6 give focal x = 2.
            focalPoint.x = (minX + maxX) * 0.5f;
            focalPoint.y = (minY + maxY) * 0.5f;
            focalPoint.z = (minZ + maxZ) * 0.5f;
        }
        else if (focusMode == FocusMode.Median)
        {
            int num = 0;
            foreach (Transform t in targets)
            {
                num++;
                focalPoint.x += t.position.x;
                focalPoint.y += t.position.y;
                focalPoint.z += t.position.z;
            }

            // Averages the positions, so x = 0, 3 and 9 give 4; an empty list divides by 1 and
            // keeps the origin.
            focalPoint /= num != 0 ? num : 1;
        }
        else
        {
            focalPoint = targets[0].position;
        }


        //Override by the zoom
        PerformZoomLogic();
        // A negative buffer moves the focal point, and so the camera, back along z.
        focalPoint.z += addedBuffer;


        Vector3 p = transform.position;
        p.x = Mathf.SmoothDamp(p.x, focalPoint.x, ref velX, easingTime);
        p.y = Mathf.SmoothDamp(p.y, focalPoint.y, ref velY, easingTime);
        p.z = Mathf.SmoothDamp(p.z, focalPoint.z - distance, ref velZ, easingTime);

        transform.position = p;
        // Orthographic size tracks depth, so z = -10 gives size 10; this relies on the camera
        // sitting at negative z.
        if (cam.orthographic) cam.orthographicSize = -p.z;
        Vector3 euler = new Vector3(pitch, 0, 0);
        transform.rotation = Quaternion.Euler(euler);
    }

    float addedBuffer;
    void PerformZoomLogic()
    {
        Rect rect = cam.pixelRect;
        Rect innerRect = rect;
        bool shouldZoomIn = true;

        // Targets outside this 20-pixel inset push the camera out; zooming back in needs every
        // target inside the 50-pixel inset below.
        float margin = 20f;
        rect.x = margin;
        rect.y = margin;
        rect.width -= margin * 2;
        rect.height -= margin * 2;

        float innerMargin = 50f;
        innerRect.x = innerMargin;
        innerRect.y = innerMargin;
        innerRect.width -= innerMargin * 2;
        innerRect.height -= innerMargin * 2;

        foreach (Transform t in targets)
        {
            Vector3 p = cam.WorldToScreenPoint(t.position);

            if (!rect.Contains(p))
            {
                // Only the first crossed edge is measured, with x checked before y.
                float dist = 0;

                if (p.x < rect.x)
                    dist = rect.x - p.x;
                else if (p.x > rect.xMax)
                    dist = p.x - rect.xMax;
                else if (p.y < rect.y)
                    dist = rect.y - p.y;
                else if (p.y > rect.yMax)
                    dist = p.y - rect.yMax;

                // A target 40 pixels past an edge at deltaTime 0.02 lowers the buffer by 0.08; the
                // break skips the remaining targets that frame.
                addedBuffer -= Time.deltaTime * (dist / 10f);
                shouldZoomIn = false;
                break;
            }

            if (!innerRect.Contains(p))
                shouldZoomIn = false;
        }

        // Eases back in at 10 units per second, and only while the buffer is negative.
        if (shouldZoomIn && addedBuffer < 0)
        {
            addedBuffer += Time.deltaTime * 10f;
        }
    }
}
