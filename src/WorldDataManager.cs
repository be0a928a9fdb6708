/*
 * Update reloads when nothing has loaded yet or IOcontrol's cell differs from the one last
 * requested. Reload records that cell before the request starts, so a change sends one request
 * rather than one per frame. LoadDatas fetches the records around the cell as JSON, resets the
 * grid, keeps only records inside the 3×3 window and asks XmlUploadScript for each cell's XML that
 * has an item_url. DataBaseManager calls Reload after a record write to refresh the same cell.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The records of the 3×3 cells around IOcontrol's cell; [1,1] is that cell. Reloaded at start and whenever the cell
/// changes.
/// </summary>
public class WorldDataManager : MonoBehaviour
{
    public static WorldDataManager instance;

    public MapData[,] datas = new MapData[3, 3];

    int loadedX;
    int loadedZ;
    bool isLoaded;

    void Awake()
    {
        instance = this;
        // Fills every slot with an empty MapData so readers never meet null before the first load.
        Clear();
    }

    void Update()
    {
        if (!isLoaded || loadedX != IOcontrol.IO.wx || loadedZ != IOcontrol.IO.wz)
        {
            Reload();
        }
    }

    public void Reload()
    {
        isLoaded = true;
        loadedX = IOcontrol.IO.wx;
        loadedZ = IOcontrol.IO.wz;
        StartCoroutine(LoadDatas(loadedX, loadedZ));
    }

    void Clear()
    {
        for (int i = 0; i < 3; i++)
        {
            for (int j = 0; j < 3; j++)
            {
                datas[i, j] = new MapData();
            }
        }
    }

    IEnumerator LoadDatas(int wx, int wz)
    {
        string url = DataBaseManager.instance.getMainUrl() + "getdatas.php?wx=" + wx + "&wz=" + wz;
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            // On error the cell stays marked as loaded, so no new request goes out until the cell
            // changes, and the previous grid is kept.
            if (www.error != null)
            {
                print("getdatas error " + www.error);
                yield break;
            }

            // JsonUtility cannot read a bare top-level array, so the reply must be an object whose
            // "datas" field holds the records.
            MapDatas mapDatas = JsonUtility.FromJson<MapDatas>(www.downloadHandler.text);
            Clear();
            foreach (MapData data in mapDatas.datas)
            {
                // For example, with wx 5, a record at x 4 lands in column 0 and x 6 in column 2,
                // while x 8 gives 4 and is dropped.
                int i = data.coordinate_x - wx + 1;
                int j = data.coordinate_z - wz + 1;
                if (i >= 0 && i < 3 && j >= 0 && j < 3)
                {
                    datas[i, j] = data;
                }
            }

            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    // Cells left empty by Clear have a null item_url and request no XML.
                    if (!string.IsNullOrEmpty(datas[i, j].item_url))
                    {
                        XmlUploadScript.instance.GetnewXml(i, j, datas[i, j].item_url);
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class MapDatas
    {
        public MapData[] datas;
    }
}
