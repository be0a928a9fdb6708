using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The current world cell and what the site sign-in said of the user.
/// </summary>
public class IOcontrol : MonoBehaviour
{
    public static IOcontrol IO;

    public int wx;
    public int wz;
    public bool canMove;
    public int presentPay;
    public string preitem_url;

    public Text TWX;
    public Text TWZ;

    void Awake()
    {
        IO = this;
    }

    void Update()
    {
        TWX.text = wx.ToString();
        TWZ.text = wz.ToString();
    }
}
