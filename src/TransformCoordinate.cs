/*
 * Converts screen points into canvas-local UI coordinates or world coordinates.
 */
using UnityEngine;
using UnityEngine.UI;

public class TransformCoordinate
{
    /// <summary>
    /// The canvas is looked up by name on every access.
    /// </summary>
    static Canvas canvas => GameObject.Find("Canvas").GetComponent<Canvas>();
    static Camera mainCamera => Camera.main;
    //屏幕坐标转换为UI坐标
    public static void ScreenToUIPos(Vector2 screenPos, out Vector2 uiPos)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPos ,canvas.worldCamera, out uiPos );
    }

    //屏幕坐标转换为世界坐标
    public static void ScreenToWorldPos(Vector2 screenPos, out Vector3 worldPos)
    {
        Vector3 pos = screenPos;
        // A depth equal to the camera's negated z puts the point on the z = 0 plane. A camera at z
        // = -10 facing +z gives depth 10.
        pos.z = -mainCamera.transform.position.z;

        worldPos = Camera.main.ScreenToWorldPoint(pos);
    }

}
