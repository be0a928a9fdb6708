using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The web backend's addresses, all under one main URL, and the record write that follows the image and XML uploads.
/// </summary>
public class DataBaseManager : MonoBehaviour
{
    public static DataBaseManager instance;

    public string mainUrl = "https://backend.example/";

    void Awake()
    {
        instance = this;
    }

    public string getMainUrl()
    {
        return mainUrl;
    }

    public string getImageUrl()
    {
        return mainUrl + "images/";
    }

    public string getuploadPHP()
    {
        return mainUrl + "upload.php";
    }

    public string getXmlUrl()
    {
        return mainUrl + "xml/";
    }

    /// <summary>
    /// The screenshot, then the XML, then the record (insert when isSave, else update) go out in that order.
    /// </summary>
    public void CheckDB(MapData data, bool isSave)
    {
        CaptureUploadScript.instance.ClickScreenShot((MapData _data) => StartCoroutine(WriteRecord(_data, isSave)), data);
    }

    IEnumerator WriteRecord(MapData data, bool isSave)
    {
        WWWForm form = new WWWForm();
        foreach (var field in typeof(MapData).GetFields())
        {
            if (!field.IsNotSerialized)
            {
                form.AddField(field.Name, (field.GetValue(data) ?? "").ToString());
            }
        }

        using (UnityWebRequest www = UnityWebRequest.Post(mainUrl + (isSave ? "insert.php" : "update.php"), form))
        {
            yield return www.SendWebRequest();

            if (www.error == null)
            {
                print(www.downloadHandler.text);
                WorldDataManager.instance.Reload();
            }
            else
            {
                print("record error " + www.error);
            }
        }
    }
}
