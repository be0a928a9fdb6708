// Stand-in for the in-app browser view plug-in: it logs the page it would show.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> callback;
    public string url;
    public bool visibility;
    public int[] margins = new int[4];

    public void Init(Action<string> cb = null) => callback = cb;
    public void LoadURL(string url)
    {
        this.url = url;
        Debug.Log("WebView shows " + url);
        callback?.Invoke("loaded " + url);
    }
    public void SetVisibility(bool v) => visibility = v;
    public void SetMargins(int left, int top, int right, int bottom) => margins = new[] { left, top, right, bottom };
}
