// Stand-in for the in-app browser view plug-in: it logs the page it would show; there is no view to show or place.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    Action<string> callback;
    public string url;

    public void Init(Action<string> cb = null) => callback = cb;
    public void LoadURL(string url)
    {
        this.url = url;
        Debug.Log("WebView shows " + url);
        callback?.Invoke("loaded " + url);
    }
    public void SetVisibility(bool v) { }
    public void SetMargins(int left, int top, int right, int bottom) { }
}
