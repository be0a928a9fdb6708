using UnityEngine;

/// <summary>
/// Turns the camera pivot by 90° steps about Y, and to the top view and back. cameraRotStateRL 0–3 is the side the
/// camera looks from: 0 looks along +Z, 1 along -X, 2 along -Z, 3 along +X.
/// </summary>
public class CameraRotate : MonoBehaviour
{
    public Transform cameraPivot;

    public bool isCameraRotStateUp;
    public int cameraRotStateRL;

    public void LeftClick()
    {
        cameraRotStateRL = (cameraRotStateRL + 1) % 4;
        Turn();
    }

    public void RightClick()
    {
        cameraRotStateRL = (cameraRotStateRL + 3) % 4;
        Turn();
    }

    public void UpClick()
    {
        isCameraRotStateUp = !isCameraRotStateUp;
        Turn();
    }

    void Turn()
    {
        cameraPivot.localEulerAngles = new Vector3(isCameraRotStateUp ? 90 : 0, -90 * cameraRotStateRL, 0);
    }
}
