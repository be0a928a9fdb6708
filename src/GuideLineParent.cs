/*
 * Adds rotFloat degrees to this object's Euler z angle for a forward direction, or to its x angle
 * for a right direction; an up direction changes nothing.
 */
using UnityEngine;

public class GuideLineParent : MonoBehaviour
{
    public Transform model;

    public void GuideLineRotate(Vector3 rotDirect, float rotFloat)
    {
        if(rotDirect == Vector3.forward)
        {
            transform.eulerAngles += new Vector3(0, 0, rotFloat);
        }
        else if (rotDirect == Vector3.up)
        {
        }
        else if(rotDirect == Vector3.right)
        {
            transform.eulerAngles += new Vector3(rotFloat, 0, 0);
        }
    }
}
