/*
 * Asks a web service for the buy and preview links of the item whose URL is shown in a text field,
 * stores them, and shows each button only when its link came back non-empty. funcGet starts the
 * request coroutine. GoBuy and GoPre open the stored links through Application.OpenURL, so they
 * act on whatever the last finished request left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;



public class buyInfoScript : MonoBehaviour
{
    public string buyUrl;
    public Text buyUrl2;
    public int preId;
    public string preUrl;
    public Text itemUrlTXT;
    public GameObject buyUrlBtn;
    public GameObject preUrlBtn;
    void Start()
    {

    }

    public void funcGet()
    {
        if (itemUrlTXT.text != null)
        {
            StartCoroutine(GetBuyPre(itemUrlTXT.text));
        }
        else
        {
            buyUrlBtn.SetActive(false);
            preUrlBtn.SetActive(false);
        }
    }

    public void GoBuy()
    {
        Application.OpenURL(buyUrl);
    }
    public void GoBuy2()
    {
        Application.OpenURL(buyUrl2.text);
    }
    public void GoPre()
    {
        Application.OpenURL(preUrl);
    }

    public void GoMain()
    {

        Application.OpenURL("mainshop.example");

    }



    IEnumerator GetBuyPre(string itemUrl)
    {
        // Both links are cleared before the request, so a click during the wait opens an empty
        // link rather than the previous item's.
        buyUrl = "";
        preUrl = "";
        WWWForm form = new WWWForm();
        form.AddField("itemUrl", itemUrl);
        var www = UnityWebRequest.Post("https://linkservice.example/api/geturls", form);


        yield return www.SendWebRequest();

        // A null error rules out both connection and HTTP failures, so only a successful response
        // reaches the parsing.
        if (www.error == null) //API에러 없는 경우
        {
            Debug.Log("Success" + www.downloadHandler.text);

            // JsonUtility fills the public fields by matching JSON key names. A missing key leaves
            // a string null and an int 0.
            BuyPreJson apiData = JsonUtility.FromJson<BuyPreJson>(www.downloadHandler.text);

            if (apiData.item_url != null && apiData.item_url != "") //Item_url이 있는 경우
            {
                //전역변수에 구매링크와 체험링크 넣어줌


                buyUrl = apiData.buy_url;
                preId = apiData.pre_id;
                preUrl = apiData.pre_url;

                if (apiData.buy_url != null && apiData.buy_url != "")
                {
                    buyUrlBtn.SetActive(true);
                }
                else
                {
                    buyUrlBtn.SetActive(false);
                }

                if (apiData.pre_url != null && apiData.pre_url != "")
                {
                    preUrlBtn.SetActive(true);
                }
                else
                {
                    preUrlBtn.SetActive(false);
                }

            }
            else //Item_url이 없는 경우 ->  구매, 체험 버튼 다 안 보이게 하고 url 전역변수 다 초기화
            {
                buyUrl = "";
                preUrl = "";
                buyUrlBtn.SetActive(false);
                preUrlBtn.SetActive(false);

            }

        }
        else
        {
            Debug.Log("BuyPre API ERROR");
            buyUrlBtn.SetActive(false);
            preUrlBtn.SetActive(false);
        }
    }

}

/// <summary>
/// Field names must match the response keys exactly, since JsonUtility maps them by name and needs
/// the Serializable attribute.
/// </summary>
[System.Serializable]

public class BuyPreJson
{
    public int item_id;
    public string buy_url;
    public string item_url;
    public int pre_id;
    public string pre_url;
}
