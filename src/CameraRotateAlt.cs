/*
 * Orbits a camera rig around target while the left mouse button is held and dragged. Yaw is
 * applied to this transform and pitch to its first child. A press starts a drag only when the
 * pointer is off the UI and not on a layer 8 object. Each drag frame classifies the mouse delta
 * into a direction, rotates by it, then stores the new mouse position. Both axes are clamped after
 * each rotation, and the shared isLimit flag freezes both rotations once a clamp is hit, until the
 * drag turns back from that limit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraRotateAlt : MonoBehaviour
{
    /// <summary>
    /// Multiplies both drag angles; at 1, a 10 px horizontal move on a 1600 px wide screen yaws 10
    /// × 1600 / 800 = 20 degrees.
    /// </summary>
    public float rotateSpeed = 1;

    /// <summary>
    /// Pivot for both rotations; it must be assigned before the first drag.
    /// </summary>
    public Transform target;

    /// <summary>
    /// True from an accepted press until the button is released.
    /// </summary>
    [HideInInspector]
    public bool isClicking;

    /// <summary>
    /// Dominant direction of the latest mouse move, read by the drag methods to decide whether a
    /// clamped axis may move again.
    /// </summary>
    enum DragState
    {
        None,
        Right,
        Left,
        Up,
        Down,
    }
    private DragState dragState;

    /// <summary>
    /// Set by either drag method when a clamp is reached. While it is true, neither method rotates,
    /// and only a new accepted press clears it outside those methods.
    /// </summary>
    private bool isLimit;

    /// <summary>
    /// Mouse position from the previous drag frame, so each rotation uses only that frame's delta.
    /// </summary>
    private Vector3 currentMousePos;

    private RaycastHit hit;

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            PlatformEditor(); 
        }

        if (isClicking)
        {
            // The axis that moved more wins. On a frame with no movement, neither inner test
            // passes and dragState keeps its last value.
            if (Mathf.Abs(Input.mousePosition.x - currentMousePos.x) > Mathf.Abs(Input.mousePosition.y - currentMousePos.y))
            {
                if (Input.mousePosition.x > currentMousePos.x)
                {
                    dragState = DragState.Right;
                }
                else if (Input.mousePosition.x < currentMousePos.x)
                {
                    dragState = DragState.Left;
                }
            }
            else
            {
                if (Input.mousePosition.y > currentMousePos.y)
                {
                    dragState = DragState.Up;
                }
                else if (Input.mousePosition.y < currentMousePos.y)
                {
                    dragState = DragState.Down;
                }
            }

            // Both methods measure the delta against currentMousePos, so it may be updated only
            // after them.
            DragRightLeft();
            DragUpDown();
            currentMousePos = Input.mousePosition;
        }

        // Checked after the drag block, so the frame on which the button is released still applies
        // its movement.
        if (Input.GetMouseButtonUp(0))
        {
            isClicking = false;
        }
    }

    /// <summary>
    /// Accepts the press when the pointer is not over a UI element and the main camera's ray hits
    /// nothing or hits an object on a layer other than 8. A new drag clears isLimit.
    /// </summary>
    void PlatformEditor() 
    {
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue) || hit.transform.gameObject.layer != 8)
            {
                isLimit = false;
                currentMousePos = Input.mousePosition;
                isClicking = true;
            }
        }
    }

    void PlatformAndroid() 
    {
        print("안");
        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
        {
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue) || hit.transform.gameObject.layer != 8)
            {
                isLimit = false;
                currentMousePos = Input.mousePosition;
                isClicking = true;
            }
        }
    }

    /// <summary>
    /// Yaws the rig about its own up axis through target by the horizontal delta scaled by screen
    /// width. It then holds local y between 315 and 45 degrees, passing through 0.
    /// </summary>
    void DragRightLeft()
    {
        if (!isLimit)
        {
            transform.RotateAround(target.position, transform.up, (Input.mousePosition.x - currentMousePos.x) * Screen.width * (1 / 800f) * rotateSpeed);
        }

        // Yaw at or past 45 snaps back to 45. Only a Left move, which turns away from the limit,
        // clears isLimit there. Example: a Right move reaches 50, the angle becomes 45 and isLimit
        // turns true.
        if (transform.localEulerAngles.y >= 45 && transform.localEulerAngles.y < 180)
        {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, 45, 0);
            if (dragState == DragState.Right)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Left)
            {
                isLimit = false;
            }
            else if (dragState == DragState.Up)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Down)
            {
                isLimit = true;
            }
        }
        else if (transform.localEulerAngles.y <= 315 && transform.localEulerAngles.y > 180)
        {
            // The mirrored limit at 315, where only a Right move clears isLimit.
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, 315, 0);
            if (dragState == DragState.Right)
            {
                isLimit = false;
            }
            else if (dragState == DragState.Left)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Up)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Down)
            {
                isLimit = true;
            }
        }
        else
        {
            // Inside the range the yaw is kept; roll is zeroed here as in both clamp branches.
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 0);
        }        
    }

    /// <summary>
    /// Pitches the first child about its own right axis through target; moving the mouse up gives a
    /// negative angle. Example: a 6 px upward move on a 1200 px tall screen with rotateSpeed 1
    /// turns it −6 × 1200 / 600 = −12 degrees. The rig needs at least one child.
    /// </summary>
    void DragUpDown()
    {
        if (!isLimit)
        {
            transform.GetChild(0).RotateAround(target.position, transform.GetChild(0).right, -(Input.mousePosition.y - currentMousePos.y) * Screen.height * (1 / 600f) * rotateSpeed);
        }

        // Pitch is held between 335 and 45 degrees. At 45, only Up, which lowers the angle, clears
        // isLimit; this can overwrite a value DragRightLeft set this frame.
        if (transform.GetChild(0).localEulerAngles.x >= 45 && transform.GetChild(0).localEulerAngles.x < 180)
        {
            transform.GetChild(0).localEulerAngles = new Vector3(45, transform.GetChild(0).localEulerAngles.y, 0);
            if (dragState == DragState.Right)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Left)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Up)
            {
                isLimit = false;
            }
            else if (dragState == DragState.Down)
            {
                isLimit = true;
            }
        }
        else if (transform.GetChild(0).localEulerAngles.x <= 335 && transform.GetChild(0).localEulerAngles.x > 180)
        {
            // At 335, only Down, which raises the angle, clears isLimit.
            transform.GetChild(0).localEulerAngles = new Vector3(335, transform.GetChild(0).localEulerAngles.y, 0);
            if (dragState == DragState.Right)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Left)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Up)
            {
                isLimit = true;
            }
            else if (dragState == DragState.Down)
            {
                isLimit = false;
            }
        }
        else
        {
            transform.GetChild(0).localEulerAngles = new Vector3(transform.GetChild(0).localEulerAngles.x, transform.GetChild(0).localEulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Returns the rig and its first child to zero local position and rotation; isLimit and any
    /// drag in progress are left unchanged.
    /// </summary>
    public void CameraReset() 
    {
        transform.localPosition = new Vector3(0, 0, 0);
        transform.localEulerAngles = new Vector3(0, 0, 0);

        transform.GetChild(0).localPosition = new Vector3(0, 0, 0);
        transform.GetChild(0).localEulerAngles = new Vector3(0, 0, 0);
    }
}
