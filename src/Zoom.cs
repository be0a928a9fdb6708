using UnityEngine;

public class Zoom : MonoBehaviour
{
    public float zoomSize = 5;
    public float distance = 30;

    /// <summary>
    /// Applied every frame after Update, so distance changes from any caller show here. The zoom
    /// buttons keep distance above zero.
    /// </summary>
    private void LateUpdate()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -distance);
    }

    public void ClickPlus()
    {
        if (distance > zoomSize) distance -= zoomSize;
    }
    public void ClickMinus()
    {
        distance += zoomSize;
    }
}
