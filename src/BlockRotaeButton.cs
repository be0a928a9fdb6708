/*
 * RotateX, RotateY and RotateZ each pass a world axis to Rotate. Rotate turns the model of the
 * block tagged FocusBlock by 90 degrees about that axis and gives the same turn to any
 * GuideLineParent under that block.
 */
using UnityEngine;

/// <summary>
/// Turns the focused block 90° about an axis; the Ctrl toggle gives the wheel fine steps.
/// </summary>
public class BlockRotaeButton : MonoBehaviour
{
    public bool isCtrl;

    public void CtrlClick()
    {
        isCtrl = !isCtrl;
    }

    public void RotateX()
    {
        Rotate(Vector3.right);
    }

    public void RotateY()
    {
        Rotate(Vector3.up);
    }

    public void RotateZ()
    {
        Rotate(Vector3.forward);
    }

    void Rotate(Vector3 axis)
    {
        GameObject focusBlock = GameObject.FindWithTag("FocusBlock");
        // With no block tagged FocusBlock, a click does nothing.
        if (focusBlock == null)
        {
            return;
        }

        Save.ModelOf(focusBlock.transform).Rotate(axis * 90, Space.World);
        GuideLineParent guideLineParent = focusBlock.GetComponentInChildren<GuideLineParent>();
        if (guideLineParent != null)
        {
            guideLineParent.GuideLineRotate(axis, 90);
        }
    }
}
