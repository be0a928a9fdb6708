/*
 * Handles the XML side of map data. UploadnewXml posts docu to the same upload endpoint as the
 * images, under file_name, and on success records that name as the MapData's item_url and calls
 * func. GetnewXml starts a download of one grid cell's XML, keeps a copy under persistentDataPath,
 * parses it into the MapData and records each distinct item_url in myfiles. docu, file_name and
 * gotxmlDoc are shared fields that callers must set before these calls.
 */
using System;
using System.IO;
using System.Collections;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class XmlUploadScript : MonoBehaviour
{
    public GameObject hanloadxml;

    public GameObject side2;
	public static XmlUploadScript instance;

	public XmlDocument docu;
	public XmlDocument gotxmlDoc;
    int wi, wj;

    GameObject folderObjectWX;
    GameObject folderObjectWZ;
    [HideInInspector]
    public string file_name = ""; //저장 이름(스샷 && xml)
    GameObject createObject;
    GameObject nameObject;
    XmlNode nodeParent;

    // 리스트를 추가하여 xml과 png 파일을 관리합니다.
    public List<MapData> myfiles = new List<MapData>();

void Start()
{
   // docu starts as null, so ClickScreenShot does nothing until a document has been assigned.
   instance = this;
      docu = null;
}

public void UploadnewXml(Action<MapData> func, MapData _data)
	{
        side2.transform.localPosition = new Vector3(0, 10, 0);
        // Encoding.UTF8.GetBytes writes no byte-order mark, so the upload starts directly with the
        // XML text.
        byte[] xmlData = System.Text.Encoding.UTF8.GetBytes(docu.OuterXml);
        print(docu.OuterXml);
			StartCoroutine(UploadXml(xmlData, func, _data));
	}

	public void GetnewXml(int i, int j, string FN)
	{
        bool isListed = false;
        wi = i; wj = j;
        MapData indexMapData = WorldDataManager.instance.datas[i, j]; // 해당 인덱스 지점의 맵데이터를 가져옴

        // StartCoroutine runs GetXml only up to its first yield, so the download finishes in a
        // later frame, after the list check and the assignment below.
        StartCoroutine(GetXml(FN, indexMapData)); // 맵데이터에서 아이템 url(FN)을 불러옴. 가져온 xml을 맵데이터에 담게됨

        // Duplicates are found by a linear search on item_url, so each item_url is added to
        // myfiles at most once.
        for (int k = 0; k < myfiles.Count; k++)
        {
            if (indexMapData.item_url == myfiles[k].item_url)
            {
                isListed = true; // 이 item_url이 있다면 isListed = true
            }
        }

        if (!isListed) // 이 item_url이 없다면 추가 
        {
            myfiles.Add(indexMapData);
        }

        // This assigns gotxmlDoc right away. When GetXml completes, it sets xml on the
        // indexMapData it was given.
        WorldDataManager.instance.datas[i, j].xml = gotxmlDoc;
    }

    /// <summary>
    /// FN is not used; the result is whatever gotxmlDoc holds.
    /// </summary>
    public XmlDocument StartXml(string FN)
    {
        return gotxmlDoc;
    }

    IEnumerator UploadXml(byte[] data, Action<MapData> func, MapData _data)
    {
        WWWForm form = new WWWForm();
        // file_name must be set before the upload: it is the uploaded file name and, on success,
        // becomes item_url.
        form.AddBinaryData("myXml", data, file_name, "text/xml");

        using (UnityWebRequest itemsData = UnityWebRequest.Post(DataBaseManager.instance.getuploadPHP(), form))
        {
            yield return itemsData.SendWebRequest();

            if (itemsData.error == null)
            {
                print(itemsData.downloadHandler.text);

                _data.item_url = file_name;

                // func runs only on success. On failure only "error" is printed, and the caller is
                // not notified.
                func(_data);
                print("success");
            }
            else
            {
                print("error");
            }
        }
    }

    IEnumerator GetXml(string file_name, MapData data)
    {
        // The name is appended to the base URL as is, without escaping.
        using (UnityWebRequest xmlData = UnityWebRequest.Get(DataBaseManager.instance.getXmlUrl() + file_name))
        {
            yield return xmlData.SendWebRequest();

            if (xmlData.error == null)
            {
                string xmlString = xmlData.downloadHandler.text;

                // 로컬 파일에 XML 데이터 저장
                string localPath = GetLocalPath(file_name);
                // A null path means the name resolved outside persistentDataPath. The local copy
                // is then skipped, but the XML is still parsed.
                if (localPath != null)
                {
                    File.WriteAllText(localPath, xmlString);
                }

                // XML 문서 로드 및 데이터에 할당
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched. LoadXml throws on
                // malformed text, which ends the coroutine before data.xml is set.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlString);
                data.xml = xmlDoc;

                print(string.Format("xml read {0} {1}", data.coordinate_x, data.coordinate_z));
            }
            else
            {
                print("error");
            }
        }
    }

    private static string GetLocalPath(string name)
    {
        // The base path gets exactly one trailing separator, so a sibling folder whose name merely
        // starts with the same text does not pass the prefix check.
        string basePath = Path.GetFullPath(Application.persistentDataPath)
            .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(Application.persistentDataPath + "/" + name);
        // The name is resolved against persistentDataPath and rejected if it lands outside, e.g.
        // "a.xml" returns the full path and "../a.xml" returns null. The ordinal comparison is
        // case-sensitive.
        return fullPath.StartsWith(basePath, StringComparison.Ordinal) ? fullPath : null;
    }
}
