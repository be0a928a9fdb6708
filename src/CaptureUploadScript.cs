/*
 * Renders the camera into a screen-sized PNG and keeps a copy under persistentDataPath/ScreenShot.
 * It also posts the PNG to the upload endpoint. Only after that request succeeds does it write the
 * image name into the MapData and hand off to UploadnewXml on the XmlUploadScript of the same
 * GameObject, which uploads the XML and then calls func. The chain therefore reports success to
 * func only when both uploads succeed.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class CaptureUploadScript : MonoBehaviour
{
    /// <summary>
    /// A field initializer runs when the component is created, before Awake or Start, so
    /// DataBaseManager.instance must already be set at that point.
    /// </summary>
    string upload_path = DataBaseManager.instance.getImageUrl();
    public static CaptureUploadScript instance;

    public Camera _camera;

    int resWidth;
    int resHeight;
    private string path; // 이미지 저장폴더

    void Start()
    {
        instance = this;
        // The size is read once in Start, so later window resizes do not change the capture size.
        resWidth = Screen.width;
        resHeight = Screen.height;
        path = Application.persistentDataPath + "/ScreenShot/";
    }

    public void ClickScreenShot(Action<MapData> func, MapData _data)
    {
        // The chain ends by serializing XmlUploadScript.docu, so nothing is captured while no
        // document is held.
        if (XmlUploadScript.instance.docu != null)
        {
            Debug.Log("dev img start =");
            DirectoryInfo directoryInfo = new DirectoryInfo(path);
            if (!directoryInfo.Exists)
            {
                Directory.CreateDirectory(path);
            }

            // 화면 캡처해서 저장
            string FileName = System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".png";
            // The name has one-second resolution, so two captures in the same second share a name,
            // and the second one overwrites the local file.
            string finalPath = path + FileName;

            // The camera is pointed at this texture and rendered so that ReadPixels copies its
            // output while rt is the active render texture; both are handed back afterwards.
            var rt = new RenderTexture(resWidth, resHeight, 24);
            // The texture is destroyed right after the pixels are read. Only the PNG bytes outlive
            // this method.
            _camera.targetTexture = rt;
            var screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            _camera.Render();
            RenderTexture.active = rt;
            screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            // Both the camera target and the active render texture are cleared before rt is
            // destroyed, so the camera draws to the screen again and nothing points at the freed
            // texture.
            _camera.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);
            screenShot.Apply();
            byte[] bytes = screenShot.EncodeToPNG();
            Destroy(screenShot);

            // The coroutine runs up to its first yield, which sends the request. The local write
            // below then runs in the same frame, while the upload is still in flight.
            StartCoroutine(UploadImg(bytes, FileName, func, _data));

            File.WriteAllBytes(finalPath, bytes);
        }

        else
        {
            print("no xml");
        }
    }

    IEnumerator UploadImg(byte[] bytes, string name, Action<MapData> func, MapData _data)
    {
        WWWForm form = new WWWForm();
        // The image goes in the "myImage" form field, and the timestamp name is used as the
        // uploaded file name.
        form.AddBinaryData("myImage", bytes, name, "image/png");

        using (UnityWebRequest itemsData = UnityWebRequest.Post(DataBaseManager.instance.getuploadPHP(), form))
        {
            yield return itemsData.SendWebRequest();

            // UnityWebRequest sets error for both network and HTTP failures, so a null error means
            // the server answered with success.
            if (itemsData.error == null)
            {
                Debug.Log("dev img success=");
                print("dev img success");

                // Only the bare file name is stored, not a full URL.
                _data.img_url = name;
                // This needs an XmlUploadScript on the same GameObject. Otherwise GetComponent
                // returns null and the XML step cannot start.
                GetComponent<XmlUploadScript>().UploadnewXml(func, _data);
            }
            else
            {
                print("error");
            }
        }
    }
}
