/*
 * xUnit tests that run a Game instance against its web backend and check uploads, world-grid
 * loading, sign-in counts, the block map API and outbound links. Get reads backend text by
 * blocking on the request. Upload serializes the scene's blocks, triggers CheckDB and waits for a
 * new result line in the game output, which Count tallies. Each test makes its own Game and
 * disposes it through using, while world position is set through shared singletons such as
 * IOcontrol.IO.
 */
using System.Xml;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WebTests
{
    static readonly HttpClient http = new();
    /// <summary>
    /// Blocks on Result, so a failed request surfaces as an exception in the calling test.
    /// </summary>
    static string Get(string path) => http.GetStringAsync(Game.Backend() + path).Result;

    /// <summary>
    /// The count is taken before CheckDB, so waiting for a strictly larger count ties the wait to
    /// this call. Error lines count too, so a rejected upload still returns rather than hanging.
    /// </summary>
    static void Upload(Game game, string fileName, int x, int z)
    {
        var xml = Object.FindObjectOfType<XmlUploadScript>();
        xml.docu = Save.SA.BlocksXml(GameObject.Find("Blocks").transform.Cast<Transform>());
        xml.file_name = fileName;
        int done = Count(game);
        DataBaseManager.instance.CheckDB(new MapData { coordinate_x = x, coordinate_z = z, email = "web@mail.example", item_name = "n" }, true);
        game.Until(() => Count(game) > done);
    }

    /// <summary>
    /// Counts output lines that start with "inserted" or "error".
    /// </summary>
    static int Count(Game game) => game.Output.Split('\n').Count(l => l.StartsWith("inserted") || l.StartsWith("error"));

    [Fact]
    public void CheckDbUploadsScreenshotXmlThenTheRecordAndTheWorldShowsIt()
    {
        using var game = new Game();
        // With no XML prepared yet, CheckDB only logs "no xml".
        DataBaseManager.instance.CheckDB(new MapData(), true);
        Assert.Contains("no xml", game.Output);
        (IOcontrol.IO.wx, IOcontrol.IO.wz) = (100, 100);
        game.Frames(1);
        Upload(game, "up-100.xml", 100, 101);
        Assert.Null(Object.FindObjectOfType<CaptureUploadScript>()._camera.targetTexture);
        Assert.Null(RenderTexture.active);
        // Cells map into a 3x3 grid at index coordinate minus current plus 1. For example,
        // (100,101) with current (100,100) gives [1,2].
        game.Until(() => WorldDataManager.instance.datas[1, 2].xml != null);
        var record = WorldDataManager.instance.datas[1, 2];
        Assert.Equal("up-100.xml", record.item_url);
        Assert.Contains("<Block name=\"Cube\"", Get("/xml/up-100.xml"));
        // The screenshot named by img_url must exist locally, and the bytes served under /images/
        // must match it.
        Assert.Single(Directory.GetFiles(Path.Combine(game.Data, "ScreenShot"), record.img_url));
        Assert.Equal(File.ReadAllBytes(Path.Combine(game.Data, "ScreenShot", record.img_url)), http.GetByteArrayAsync(Game.Backend() + "/images/" + record.img_url).Result);
        Assert.Equal(3, record.xml.GetElementsByTagName("Block").Count);
        Assert.True(File.Exists(Path.Combine(game.Data, "up-100.xml")));

        // The finally block puts WEB_STANDIN back to Game.Backend() even if Upload throws. The
        // check then confirms up-101 never reached the backend.
        Environment.SetEnvironmentVariable("WEB_STANDIN", "http://127.0.0.1:9");
        try { Upload(game, "up-101.xml", 100, 99); }
        finally { Environment.SetEnvironmentVariable("WEB_STANDIN", Game.Backend()); }
        Assert.DoesNotContain("up-101", Get("/getdatas.php?wx=100&wz=100"));
    }

    [Fact]
    public void WorldLoadsTheCellsAroundTheCurrentOneAndFetchesEachXmlOnce()
    {
        using var game = new Game();
        (IOcontrol.IO.wx, IOcontrol.IO.wz) = (200, 200);
        game.Frames(1);
        Upload(game, "w-a.xml", 199, 200);
        Upload(game, "w-b.xml", 201, 201);
        Upload(game, "w-c.xml", 203, 200);
        var world = WorldDataManager.instance;
        // With current (200,200), (199,200) lands at [0,1] and (201,201) at [2,2]. (203,200) falls
        // outside the grid.
        game.Until(() => world.datas[2, 2].xml != null && world.datas[0, 1].xml != null);
        Assert.Equal("w-a.xml", world.datas[0, 1].item_url);
        Assert.Null(world.datas[1, 1].item_url);
        world.Reload();
        game.Frames(30);
        // After Reload only w-a and w-b are in range. Exactly two entries show that each XML was
        // fetched once.
        Assert.Equal(2, Object.FindObjectOfType<XmlUploadScript>().myfiles.Count(m => m.item_url.StartsWith("w-")));
        // Moving to x=202 shifts the grid, so (203,200) becomes [2,1] and (201,201) becomes [0,2].
        IOcontrol.IO.wx = 202;
        game.Until(() => world.datas[2, 1].item_url == "w-c.xml");
        Assert.Equal("w-b.xml", world.datas[0, 2].item_url);
    }

    [Fact]
    public void SiteSignInAndTodaysCountFollowTheSignedInUser()
    {
        using var game = new Game();
        // The sign-in email matches the upload email, so one record counts today. presentPay
        // starts at 7 only to prove it is reset.
        IOcontrol.IO.presentPay = 7;
        Upload(game, "c-1.xml", 300, 300);
        FirebaseTests.Register(game, "web@mail.example");
        FirebaseTests.Login(game, "web@mail.example");
        game.Until(() => FirebaseManager.FS.todayCount.text == "1");
        Assert.Equal(0, IOcontrol.IO.presentPay);
        Assert.Equal("", IOcontrol.IO.preitem_url);
    }

    [Fact]
    public void BlockMapApiStoresWithTheKeyAndTheLinkServiceShowsItsButtons()
    {
        using var game = new Game();
        var api = SaveDataManager_API.Instance;
        var meta = api.TempData();
        meta.item_url = "api-1.xml";
        meta.item_buy_url = new WorldDataManager_API.ItemBuyUrl { buy_url = "https://shop.example/1", pre_url = "" };
        api.funcSave(meta);
        game.Until(() => game.Output.Contains("data_id"));
        // Reflection swaps the private apiKey so the next save is refused with HTTP 401.
        typeof(SaveDataManager_API).GetField("apiKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(api, "wrong");
        api.funcSave(meta);
        game.Until(() => game.Output.Contains("전송 실패"));
        Assert.Contains("Error: 전송 실패: HTTP/1.1 401", game.Output);

        game.Run("click Btn_SearchMenu", "type itemUrlTXT api-1.xml", "click funcGet");
        game.Until(() => Game.Obj("buyUrlBtn").activeSelf);
        Assert.False(Game.Obj("preUrlBtn").activeSelf);
        game.Run("click buyUrlBtn", "type buyUrl2 https://shop.example/2", "click GoBuy2", "click GoMain");
        // Carriage returns are stripped so the trailing newline matches on either line ending. The
        // newline also pins the exact first URL rather than a prefix.
        Assert.Contains("OpenURL https://shop.example/1\n", game.Output.Replace("\r", ""));
        Assert.Contains("OpenURL https://shop.example/2", game.Output);
        Assert.Contains("OpenURL mainshop.example", game.Output);
        // An unknown item hides the buy button and clears buyUrl.
        game.Run("type itemUrlTXT unknown.xml", "click funcGet");
        game.Until(() => !Game.Obj("buyUrlBtn").activeSelf);
        Assert.Equal("", Object.FindObjectOfType<buyInfoScript>().buyUrl);
    }

    [Fact]
    public void WebPagesOpenAndTheWebViewClosesOnEscape()
    {
        using var game = new Game();
        game.Run("click Btn_SearchMenu", "click onUrlOpen", "click onMapOpen", "click onSearchUrlOpen", "click onUrlOpenWebView");
        Assert.Contains("OpenURL https://site.example/my-account/", game.Output);
        Assert.Contains("OpenURL https://map.example/map", game.Output);
        Assert.Contains("OpenURL https://backend.example/search.php", game.Output);
        Assert.Equal("https://web.example/wordpress/", Game.Obj("WebViewHost").GetComponent<WebViewObject>().url);
        // Escape both hides the host and removes its WebViewObject component.
        game.Run("key Escape");
        Assert.False(Game.Obj("WebViewHost").activeSelf);
        Assert.Null(Game.Obj("WebViewHost").GetComponent<WebViewObject>());
    }
}
