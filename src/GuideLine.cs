/*
 * Stretches a guide cube from its position along one of six local directions up to the first
 * collider on layer 9, and moves a plane to the hit point, while a drag is in progress and the
 * grid is on. The direction comes from the GameObject's name, read once in Start. Update then
 * raycasts every frame. It turns off both the line (child 0) and the plane (child 1) whenever
 * there is no hit or the drag or grid condition fails.
 */
using UnityEngine;

public class GuideLine : MonoBehaviour
{
    Drag drag_script;
    Grid grid_script;
    Transform plane;
    int guideState;

    /// <summary>
    /// Shared by every case and overwritten by each raycast, so it holds only the latest frame's
    /// result.
    /// </summary>
    RaycastHit hit;

    // Start is called before the first frame update
    void Start()
    {
        // Drag is looked up on this object or its ancestors, and Grid on the object tagged
        // GameController. Both are read every frame, so both must exist before Update runs.
        drag_script = transform.GetComponentInParent<Drag>();
        grid_script = GameObject.FindWithTag("GameController").GetComponent<Grid>();
        // The guide needs at least two children: index 0 is the line shown on a hit, and index 1
        // is the plane placed at the hit point.
        plane = transform.GetChild(1);

        // A name matching none of the six cases leaves guideState at its default of 0, so that
        // cube behaves as the Up guide.
        switch (gameObject.name)
        {
            case "GuideCube(Up)":
                guideState = 0;
                break;
            case "GuideCube(Down)":
                guideState = 1;
                break;
            case "GuideCube(Right)":
                guideState = 2;
                break;
            case "GuideCube(Left)":
                guideState = 3;
                break;
            case "GuideCube(Front)":
                guideState = 4;
                break;
            case "GuideCube(Back)":
                guideState = 5;
                break;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if(drag_script.isClicking && grid_script.isGridOn)
        {
            switch (guideState)
            {
                case 0:
                    // The mask 1 << 9 limits the ray to layer 9, and float.MaxValue leaves its
                    // length unbounded. On a hit the y scale becomes the hit distance, so a hit
                    // 3.5 units away sets localScale.y to 3.5.
                    if (Physics.Raycast(transform.position, transform.up, out hit, float.MaxValue, 1 << 9))
                    {
                        transform.GetChild(0).gameObject.SetActive(true);
                        transform.localScale = new Vector3(transform.localScale.x, hit.distance, transform.localScale.z);
                        if (grid_script.isGridOn)
                        {
                            plane.gameObject.SetActive(true);
                            plane.position = hit.point;
                        }
                        else
                        {
                            plane.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        transform.GetChild(0).gameObject.SetActive(false);
                        plane.gameObject.SetActive(false);
                    }
                    break;

                case 1:
                    if (Physics.Raycast(transform.position, -transform.up, out hit, float.MaxValue, 1 << 9))
                    {
                        // Debug.DrawRay draws only in the Scene view, tracing the downward ray in
                        // blue up to the hit.
                        Debug.DrawRay(transform.position, -transform.up * hit.distance, Color.blue);
                        transform.GetChild(0).gameObject.SetActive(true);
                        transform.localScale = new Vector3(transform.localScale.x, hit.distance, transform.localScale.z);
                        if (grid_script.isGridOn)
                        {
                            plane.gameObject.SetActive(true);
                            plane.position = hit.point;
                        }
                        else
                        {
                            plane.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        transform.GetChild(0).gameObject.SetActive(false);
                        plane.gameObject.SetActive(false);
                    }
                    break;

                case 2:
                    if (Physics.Raycast(transform.position, transform.right, out hit, float.MaxValue, 1 << 9))
                    {
                        transform.GetChild(0).gameObject.SetActive(true);
                        // Right and left guides lengthen along local x instead, keeping their y
                        // and z scale as they were.
                        transform.localScale = new Vector3(hit.distance, transform.localScale.y, transform.localScale.z);
                        if (grid_script.isGridOn)
                        {
                            plane.gameObject.SetActive(true);
                            plane.position = hit.point;
                        }
                        else
                        {
                            plane.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        transform.GetChild(0).gameObject.SetActive(false);
                        plane.gameObject.SetActive(false);
                    }
                    break;

                case 3:
                    // Casting along -transform.right reuses the x-axis scaling of case 2 for the
                    // opposite side.
                    if (Physics.Raycast(transform.position, -transform.right, out hit, float.MaxValue, 1 << 9))
                    {
                        transform.GetChild(0).gameObject.SetActive(true);
                        transform.localScale = new Vector3(hit.distance, transform.localScale.y, transform.localScale.z);
                        if (grid_script.isGridOn)
                        {
                            plane.gameObject.SetActive(true);
                            plane.position = hit.point;
                        }
                        else
                        {
                            plane.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        transform.GetChild(0).gameObject.SetActive(false);
                        plane.gameObject.SetActive(false);
                    }
                    break;

                case 4:
                    if (Physics.Raycast(transform.position, transform.forward, out hit, float.MaxValue, 1 << 9))
                    {
                        transform.GetChild(0).gameObject.SetActive(true);
                        // Front and back guides set the z scale, the remaining axis.
                        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, hit.distance);
                        if (grid_script.isGridOn)
                        {
                            plane.gameObject.SetActive(true);
                            plane.position = hit.point;
                        }
                        else
                        {
                            plane.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        transform.GetChild(0).gameObject.SetActive(false);
                        plane.gameObject.SetActive(false);
                    }
                    break;

                case 5:
                    // -transform.forward aims opposite the Front guide, so each pair of guides
                    // covers both sides of one axis.
                    if (Physics.Raycast(transform.position, -transform.forward, out hit, float.MaxValue, 1 << 9))
                    {
                        transform.GetChild(0).gameObject.SetActive(true);
                        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, hit.distance);
                        if (grid_script.isGridOn)
                        {
                            plane.gameObject.SetActive(true);
                            plane.position = hit.point;
                        }
                        else
                        {
                            plane.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        transform.GetChild(0).gameObject.SetActive(false);
                        plane.gameObject.SetActive(false);
                    }
                    break;


            }
        }
        else
        {
            // Outside a drag, or with the grid off, both children are hidden every frame. The
            // stretched scale from the last hit is left in place.
            transform.GetChild(0).gameObject.SetActive(false);
            plane.gameObject.SetActive(false);
        }
    }
}
