/*
 * Moves the object tagged FocusBlock one step of blockSpeed along a world axis chosen from the
 * CameraRotate state, so the plus and minus buttons act relative to the current view. PlusClick
 * and MinusClick are exact opposites for every camera state. Both then set isDontGrd on the
 * block's CustomGrid after moving.
 */
using UnityEngine;

public class BlockMove : MonoBehaviour
{
    GameObject focusBlock;
    CameraRotate camerarotate_script;
    float blockSpeed = 2f;

    void Start()
    {
        // CameraRotate must sit on this same GameObject and be fetched here before any click,
        // since both click handlers read it with no null check.
        camerarotate_script = GetComponent<CameraRotate>();
    }

    public void PlusClick()
    {
        if (GameObject.FindWithTag("FocusBlock"))
        {
            focusBlock = GameObject.FindWithTag("FocusBlock");

            if (camerarotate_script.isCameraRotStateUp)
            {
                // The parent is moved rather than the tagged block, so everything under that
                // parent travels together. In the top-down view, plus lowers it by 2 units on y.
                focusBlock.transform.parent.position -= new Vector3(0, blockSpeed, 0);
            }
            else
            {
                // States 0 to 3 map to +z, -x, -z and +x. Any other value moves nothing but still
                // sets isDontGrd below.
                switch (camerarotate_script.cameraRotStateRL)
                {
                    case 0:
                        focusBlock.transform.parent.position += new Vector3(0, 0, blockSpeed);
                        break;
                    case 1:
                        focusBlock.transform.parent.position -= new Vector3(blockSpeed, 0, 0);
                        break;
                    case 2:
                        focusBlock.transform.parent.position -= new Vector3(0, 0, blockSpeed);
                        break;
                    case 3:
                        focusBlock.transform.parent.position += new Vector3(blockSpeed, 0, 0);
                        break;

                }

            }
            focusBlock.GetComponent<CustomGrid>().isDontGrd = true;
        }

    }

    public void MinusClick()
    {
        if (GameObject.FindWithTag("FocusBlock"))
        {
            focusBlock = GameObject.FindWithTag("FocusBlock");
            if (camerarotate_script.isCameraRotStateUp)
            {
                focusBlock.transform.parent.position += new Vector3(0, blockSpeed, 0);
            }
            else
            {
                switch (camerarotate_script.cameraRotStateRL)
                {
                    case 0:
                        focusBlock.transform.parent.position -= new Vector3(0, 0, blockSpeed);
                        break;
                    case 1:
                        focusBlock.transform.parent.position += new Vector3(blockSpeed, 0, 0);
                        break;
                    case 2:
                        focusBlock.transform.parent.position += new Vector3(0, 0, blockSpeed);
                        break;
                    case 3:
                        focusBlock.transform.parent.position -= new Vector3(blockSpeed, 0, 0);
                        break;

                }

            }
            focusBlock.GetComponent<CustomGrid>().isDontGrd = true;
        }
    }
}
