using UnityEngine;

/// <summary>
/// On a block's body: a press on it makes it the FocusBlock and drags the block in the horizontal plane until release.
/// </summary>
public class Drag : MonoBehaviour
{
    public Material originalMat;

    [HideInInspector]
    public bool isClicking;

    Vector3 offset;

    void Awake()
    {
        originalMat = GetComponentInChildren<Renderer>().sharedMaterial;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit hit;
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue) && hit.transform == transform)
            {
                tag = "FocusBlock";
                isClicking = true;
                offset = transform.parent.position - MousePoint();
            }
            else if (tag == "FocusBlock")
            {
                tag = "Untagged";
            }
        }

        if (isClicking)
        {
            transform.parent.position = MousePoint() + offset;
        }

        if (isClicking && Input.GetMouseButtonUp(0))
        {
            isClicking = false;
            GetComponent<CustomGrid>().DragEnd();
        }
    }

    /// <summary>
    /// Where the mouse ray meets the horizontal plane through the block.
    /// </summary>
    Vector3 MousePoint()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Mathf.Abs(ray.direction.y) < 0.0001f)
        {
            return transform.parent.position - offset;
        }
        float distance = (transform.position.y - ray.origin.y) / ray.direction.y;
        return ray.GetPoint(distance);
    }

    /// <summary>
    /// Gives the block its own material, named by the colour's hex.
    /// </summary>
    public void SetColor(Color color)
    {
        Material material = new Material(originalMat);
        material.name = Save.Hex(color);
        material.color = color;
        SetMaterial(material);
    }

    public void SetMaterial(Material material)
    {
        originalMat = material;
        GetComponentInChildren<Renderer>().sharedMaterial = originalMat;
    }
}
