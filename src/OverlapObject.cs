using UnityEngine;

/// <summary>
/// On each collider of an imported model: a scan probe that meets the model's surface leaves a block there.
/// </summary>
public class OverlapObject : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        GridCell gridCell = other.GetComponentInParent<GridCell>();
        if (gridCell != null)
        {
            gridCell.OnOverlap(gameObject);
        }
    }
}
