using UnityEngine;

public class OpenUrl : MonoBehaviour
{
    [SerializeField]
    GameObject webViewObject;
    WebViewObject web_view;
    /// <summary>
    /// Escape removes only the web view component and hides its host object. The host object is
    /// kept so a later open can add a new component.
    /// </summary>
    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
            if (web_view != null)
            {
                Destroy(web_view);
                webViewObject.SetActive(false);
            }
        }
    }
    public void onUrlOpen()
    {
        Application.OpenURL("https://site.example/my-account/");
    }
    public void onSearchUrlOpen()
    {
        Application.OpenURL(DataBaseManager.instance.getMainUrl() + "search.php");
    }
    public void onMapOpen()
    {
        Application.OpenURL("https://map.example/map");
    }
    /// <summary>
    /// A new WebViewObject component is added on every call, so each open starts from a freshly
    /// initialized view; a view still open is removed first.
    /// </summary>
    public void onUrlOpenWebView()
    {
        if (web_view != null) Destroy(web_view);
        webViewObject.SetActive(true);
        string url = "https://web.example/wordpress/";
        web_view = webViewObject.AddComponent<WebViewObject>();
        web_view.Init(cb: (msg) =>
        {
            Debug.Log(msg);
        });

        web_view.LoadURL(url);

        web_view.SetVisibility(true);

        web_view.SetMargins(50, 50, 50, 50);
    }
}
