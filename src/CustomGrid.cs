using UnityEngine;

/// <summary>
/// Snaps the block to the grid when a drag or a wheel move ends.
/// </summary>
public class CustomGrid : MonoBehaviour
{
    public bool isDontGrd;
    public float gridSize = 2;

    /// <summary>
    /// A released drag snaps the block, whatever moved it before.
    /// </summary>
    public void DragEnd()
    {
        WheelEnd();
    }

    public void WheelEnd()
    {
        Snap();
        isDontGrd = false;
    }

    /// <summary>
    /// X and Z go to the nearest multiple of the grid size; Y to the nearest layer centre (half a grid above one).
    /// </summary>
    void Snap()
    {
        Vector3 position = transform.parent.position;
        float half = gridSize / 2;
        transform.parent.position = new Vector3(
            Mathf.Round(position.x / gridSize) * gridSize,
            Mathf.Round((position.y - half) / gridSize) * gridSize + half,
            Mathf.Round(position.z / gridSize) * gridSize);
    }
}
