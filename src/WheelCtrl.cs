/*
 * Routes the mouse wheel each frame. With a FocusBlock present, it moves that block's parent along
 * an axis picked from CameraRotate's view state; otherwise it changes Zoom's distance. While the
 * block moves, its CustomGrid has isDontGrd set, and WheelEnd is called on the first frame the
 * wheel stops.
 */
using TriLibCore.Samples;
using UnityEngine;

public class WheelCtrl : MonoBehaviour
{
    GameObject focusBlock;
    Zoom zoom_script;
    CameraRotate camerarotate_script;
    BlockRotaeButton blockRotaeButton_script;

    bool isWheel;
    float blockSpeed = 5;
    float wheelSize = 2;

    void Start()
    {
        zoom_script = GameObject.FindWithTag("MainCamera").GetComponent<Zoom>();
        camerarotate_script = GameObject.FindWithTag("GameController").GetComponent<CameraRotate>();
        blockRotaeButton_script = GameObject.FindWithTag("GameController").GetComponent<BlockRotaeButton>();
    }

    private void LateUpdate()
    {
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            if (GameObject.FindWithTag("FocusBlock"))
            {
                if (Input.GetKey(KeyCode.LeftControl) || blockRotaeButton_script.isCtrl)
                {
                    // Left Control or isCtrl gives finer steps. Example: a 0.1 scroll moves 0.1 ×
                    // 2 × 10 = 2 units normally, or 0.5 with fine steps.
                    wheelSize = 0.5f;
                }
                else 
                {
                    wheelSize = 2f;
                }

                focusBlock = GameObject.FindWithTag("FocusBlock");
                blockSpeed = Input.GetAxis("Mouse ScrollWheel") * wheelSize * 10f;

                if (camerarotate_script.isCameraRotStateUp)
                {
                    // In this view a positive scroll lowers the block.
                    focusBlock.transform.parent.position -= new Vector3(0, blockSpeed, 0);
                }
                else
                {
                    // Each value from 0 to 3 moves along a different world axis and sign; any
                    // other value moves nothing.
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
                isWheel = true;
            }
            else
            {
                // Example: a 0.1 scroll with zoomSize 5 takes 5 off distance, bringing the camera
                // closer.
                zoom_script.distance -= Input.GetAxis("Mouse ScrollWheel") * zoom_script.zoomSize * 10f;
            }
        }
        else 
        {
            // focusBlock still holds the block from the last wheel frame.
            if (isWheel)
            {
                focusBlock.GetComponent<CustomGrid>().WheelEnd();
                isWheel = false;
            }
        }
    }
}
