/*
 * readUserdata starts ReadUser, which posts the email and password as form fields to login.php and
 * parses the JSON reply into UserPay. The reply's pay and preitem_url then go into IOcontrol's
 * shared fields, where other code reads them. On a request error it only logs and leaves those
 * fields unchanged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Signs in to the web site with the same email and password, which tells whether the user paid.
/// </summary>
public class uniLogin : MonoBehaviour
{
    public void readUserdata(string email, string password)
    {
        StartCoroutine(ReadUser(email, password));
    }

    IEnumerator ReadUser(string email, string password)
    {
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("password", password);

        using (UnityWebRequest www = UnityWebRequest.Post(DataBaseManager.instance.getMainUrl() + "login.php", form))
        {
            yield return www.SendWebRequest();

            if (www.error == null)
            {
                // Fields missing from the reply keep their defaults, so pay becomes 0 and
                // preitem_url null.
                UserPay userPay = JsonUtility.FromJson<UserPay>(www.downloadHandler.text);
                IOcontrol.IO.presentPay = userPay.pay;
                IOcontrol.IO.preitem_url = userPay.preitem_url;
            }
            else
            {
                print("login error " + www.error);
            }
        }
    }

    [System.Serializable]
    public class UserPay
    {
        public int pay;
        public string preitem_url;
    }
}
