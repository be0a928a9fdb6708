/*
 * Sends a MetaBlock to a web API as JSON. funcSave starts a coroutine that wraps the block with
 * the API key, POSTs it to the savedbdata endpoint, and logs either the response body or the
 * error. TempData supplies an empty block to fill in, and Instance exposes the component to other
 * scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Networking;
using static WorldDataManager_API;

public class SaveDataManager_API : MonoBehaviour
{
    public static SaveDataManager_API Instance;

    /// <summary>
    /// Each Awake overwrites Instance, so with several copies the last one awoken is used.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public string apiUrl = "https://blockmap.example";
    private string apiKey = "YOUR_API_KEY"; // .env 의 API_KEY와 동일하게

    /// <summary>
    /// Numbers are 0 and strings are empty; the three trailing fields are null.
    /// </summary>
    public MetaBlock TempData() 
    {
        MetaBlock metaBlock = new MetaBlock()
        {
            data_id = 0,
            item_category = 0,
            item_uid = "",
            item_owner = "",
            email = "",
            item_name = "",
            item_url = "",
            pay = 0,
            wx = 0, wy = 0, wz = 0,
            coordinate = 0,
            img_url = "",

            item_coordinate = null,
            item_buy_url = null,
            item_secret = null
        };

        return metaBlock;
    }

    public void funcSave(MetaBlock metaBlock)
    {
        // The coroutine runs on this component, so it stops if the object is disabled or destroyed
        // mid-request.
        StartCoroutine(SaveStart(metaBlock));
    }

    IEnumerator SaveStart(MetaBlock metaBlock)
    {
        // Serialized with System.Text.Json; the body has two top-level keys, metaBlock and apiKey.
        var jsonData = JsonSerializer.Serialize(new { metaBlock = metaBlock, apiKey = apiKey });

        UnityWebRequest request = new UnityWebRequest(apiUrl + "/api/savedbdata", "POST");
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log(request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("전송 실패: " + request.error);
        }
    }
}
