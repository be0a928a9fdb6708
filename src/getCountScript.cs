/*
 * FuncGetCount takes the signed-in user's email from FirebaseManager and starts GetCount. GetCount
 * sends the email to getcount.php and writes the trimmed reply text into the todayCount label. On
 * a request error it only logs, and the label keeps its old text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Asks the web backend how many builds the signed-in email saved today.
/// </summary>
public class getCountScript : MonoBehaviour
{
    public static getCountScript instance;

    void Awake()
    {
        instance = this;
    }

    public void FuncGetCount()
    {
        StartCoroutine(GetCount(FirebaseManager.FS.User.Email));
    }

    IEnumerator GetCount(string email)
    {
        // Escaping keeps characters such as '+' or '&' in an email from being read as query
        // syntax.
        string url = DataBaseManager.instance.getMainUrl() + "getcount.php?email=" + UnityWebRequest.EscapeURL(email);
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            if (www.error == null)
            {
                FirebaseManager.FS.todayCount.text = www.downloadHandler.text.Trim();
            }
            else
            {
                print("getcount error " + www.error);
            }
        }
    }
}
