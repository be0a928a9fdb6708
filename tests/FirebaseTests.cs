/*
 * Tests sign-up, sign-in, the scoreboard, the world-cell reads and saving builds against the
 * Firebase database and storage and the HTTP backend that Game starts. Register and Login fill the
 * on-screen fields and click through the forms. SaveBuildTests reuses both to get a signed-in
 * user. Each test writes its fixture records straight into the database through Db and sets the
 * player's cell through IOcontrol.IO.wx and wz. It then clicks the matching button and reads the
 * results from UI texts, from Popup lines in Game.Output, or from database and backend records.
 */
using Firebase.Database;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FirebaseTests
{
    static DatabaseReference Db => FirebaseDatabase.DefaultInstance.RootReference;

    /// <summary>
    /// Opens the register form and fills all four fields, using the same password in both password
    /// fields.
    /// </summary>
    internal static void Register(Game game, string email, string name = "kim", string password = "secret1")
    {
        game.Run("click FirstLoginButton", "type usernameRegisterField " + name, "type emailRegisterField " + email,
            "type passwordRegisterField " + password, "type passwordRegisterVerifyField " + password);
        // The terms box is clicked only when it is off. A click on a ticked box would untick it,
        // and the form would then refuse over the terms.
        if (!Game.Get<UnityEngine.UI.Toggle>("checkmark").isOn) game.Run("click checkmark");
        game.Run("click RegisterButton");
    }

    internal static void Login(Game game, string email, string password = "secret1")
    {
        // Switches to the login screen first, so the fields are on a shown form even after a
        // sign-up or an earlier login. The trailing 2.1 s of play time passes before the caller
        // checks the outcome.
        UIManager.instance.LoginScreen();
        game.Run("type emailLoginField " + email, "type passwordLoginField " + password, "click LoginButton", "wait 2.1");
    }

    static string Warning(string name) => Game.Get<TMPro.TMP_Text>(name).text;

    [Fact]
    public void RegisterShowsEachRefusalAndCreatesTheUser()
    {
        using var game = new Game();
        // With the terms box unticked, RegisterButton refuses with a popup before checking any
        // field.
        game.Run("click FirstLoginButton", "click RegisterButton");
        Assert.Contains("Popup: 이용약관에 동의해 주세요.", game.Output);
        Register(game, "reg@mail.example", "");
        Assert.Equal("Missing Username", Warning("warningRegisterText"));
        // Retyping only the verify field with a different value gives the mismatch warning.
        game.Run("type usernameRegisterField kim", "type passwordRegisterVerifyField other", "click RegisterButton");
        Assert.Equal("Password Does Not Match!", Warning("warningRegisterText"));
        // Each case changes one input: an empty email, an empty password, a three-character
        // password, and an address with no @, which gets the generic failure.
        foreach (var (email, password, message) in new[] { ("", "secret1", "Missing Email"), ("reg@mail.example", "", "Missing Password"), ("reg@mail.example", "abc", "Weak Password"), ("bad", "secret1", "Register Failed!") })
        {
            Register(game, email, "kim", password);
            Assert.Equal(message, Warning("warningRegisterText"));
        }
        // A valid sign-up clears the warning and returns to the login UI. The name is stored both
        // on the auth user and under users/<uid>/username.
        Register(game, "reg@mail.example", "lee");
        Assert.Equal("", Warning("warningRegisterText"));
        Assert.True(Game.Obj("LoginUI").activeSelf);
        Assert.Equal("lee", FirebaseManager.FS.User.DisplayName);
        Assert.Equal("lee", Db.Child("users").Child(FirebaseManager.FS.User.UserId).Child("username").GetValueAsync().Result.Value);
        // A second sign-up with the same email is refused.
        Register(game, "reg@mail.example");
        Assert.Equal("Email Already In Use", Warning("warningRegisterText"));
    }

    [Fact]
    public void LoginShowsEachRefusalThenSignsInAndSignOutReturns()
    {
        using var game = new Game();
        // Registers first so the account exists for the wrong-password and success cases.
        Register(game, "login@mail.example");
        foreach (var (email, password, message) in new[] { ("", "x", "Missing Email"), ("login@mail.example", "", "Missing Password"), ("bad", "x", "Invalid Email"), ("none@mail.example", "x", "Account does not exist"), ("login@mail.example", "wrong1", "Wrong Password") })
        {
            Login(game, email, password);
            Assert.Equal(message, Warning("warningLoginText"));
        }
        // A correct sign-in shows the email, hides the login UI and the first login button, fills
        // the username field with the name from sign-up, and hands the email to MinimapManager.
        Login(game, "login@mail.example");
        Assert.Equal("login@mail.example", Game.Get<UnityEngine.UI.Text>("logedEmail").text);
        Assert.False(Game.Obj("LoginUI").activeSelf);
        Assert.True(Game.Obj("LogedinEmailUI").activeSelf);
        Assert.False(Game.Obj("FirstLoginButton").activeSelf);
        Assert.Equal("kim", Game.Get<TMPro.TMP_InputField>("usernameField").text);
        Assert.Equal("login@mail.example", MinimapManager.instance.email);
        // Signing out clears the shown email and restores the login UI and the first login button.
        game.Run("click SignOutButton");
        Assert.Equal("", Game.Get<UnityEngine.UI.Text>("logedEmail").text);
        Assert.True(Game.Obj("LoginUI").activeSelf);
        Assert.False(Game.Obj("LogedinEmailUI").activeSelf);
        Assert.True(Game.Obj("FirstLoginButton").activeSelf);
    }

    [Fact]
    public void ScoreboardListsUsersByCategoryHighestFirst()
    {
        using var game = new Game();
        // Clears all users so that only the two fixture rows appear.
        Db.Child("users").SetValueAsync(null);
        // u1 has category 1 and no pay. u2 has category 5 and pay 2, so u2 must be listed first.
        Db.Child("users").Child("u1").SetRawJsonValueAsync("{\"username\":\"low\",\"category\":1,\"xp\":3}");
        Db.Child("users").Child("u2").SetRawJsonValueAsync("{\"username\":\"high\",\"category\":5,\"xp\":1,\"pay\":2}");
        game.Run("click ScoreboardButton");
        Assert.True(Game.Obj("ScoreboardUI").activeSelf);
        var rows = Game.Obj("scoreboardContent").GetComponentsInChildren<ScoreElement>();
        Assert.Equal(new[] { "high", "low" }, rows.Select(r => r.usernameText.text));
        // Columns map as kills from pay, deaths from category and xp from xp, so u2 shows 2, 5 and
        // 1.
        Assert.Equal(new[] { "2", "5", "1" }, new[] { rows[0].killsText.text, rows[0].deathsText.text, rows[0].xpText.text });
        // u1 has no pay, so its kills column shows 0.
        Assert.Equal("0", rows[1].killsText.text);
    }

    [Fact]
    public void ReadingTheCellsAroundMakesFoldersAndDownloadsTheirFiles()
    {
        using var game = new Game();
        var file = Path.Combine(Game.Temp(), "item.xml");
        File.WriteAllText(file, "<Blocks />");
        Firebase.Storage.FirebaseStorage.DefaultInstance.RootReference.Child("cell-item.xml").PutFileAsync("file://" + file).Wait();
        // The record goes at datas/51/50, one step along x from the player's cell (50, 50).
        Db.Child("datas").Child("51").Child("50").SetRawJsonValueAsync(JsonUtility.ToJson(new FirebaseManager.UserTest(51, 0, 50, "house", "a@mail.example", "u", "kim", "cell-item.xml", 0, 2)));
        IOcontrol.IO.wx = 50;
        IOcontrol.IO.wz = 50;
        // UpdateStatus lays out the nearby cells. Cell (51, 50) becomes WX51WZ50 under a WX51
        // parent and shows the url, item name and user name. Its file is downloaded into the Data
        // folder.
        game.Run("click UpdateStatus");
        Assert.True(IOcontrol.IO.canMove);
        Assert.Equal(new[] { "cell-item.xml", "house", "kim" }, GameObject.Find("WX51WZ50").GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
        Assert.Equal("WX51", GameObject.Find("WX51WZ50").transform.parent.name);
        game.Until(() => File.Exists(Path.Combine(game.Data, "cell-item.xml")));
        // UpdateRead reads the player's own cell. (50, 50) has no record, so the placeholders
        // nourl and nodatabase are set.
        game.Run("click UpdateRead");
        Assert.Equal(("nourl", "nodatabase"), (FirebaseManager.FS.fireUrl, FirebaseManager.FS.fireName));
        // At (51, 50) the fixture record is read, including the value 2 shown in deathsField.
        IOcontrol.IO.wx = 51;
        game.Run("click UpdateRead");
        Assert.Equal(("cell-item.xml", "house", "2"), (FirebaseManager.FS.fireUrl, FirebaseManager.FS.fireName, Game.Get<TMPro.TMP_InputField>("deathsField").text));
    }

    [Fact]
    public void FindEmptyMovesToTheFirstFreeCellNorthAndEast()
    {
        using var game = new Game();
        foreach (var (x, z) in new[] { (60, 1), (60, 2), (1, 2) })
            Db.Child("datas").Child(x.ToString()).Child(z.ToString()).SetRawJsonValueAsync("{\"url\":\"x\"}");
        IOcontrol.IO.wx = 60;
        // From x 60, FindEmpty moves past the taken (60, 1) and (60, 2) and stops at wz 3.
        game.Run("click FindEmpty");
        Assert.True(Engine.RunUntil(() => IOcontrol.IO.wz == 3, 5, true));
        // One more frame lets the TWX and TWZ labels show the new cell.
        game.Frames(1);
        Assert.Equal(("60", "3"), (Game.Get<UnityEngine.UI.Text>("TWX").text, Game.Get<UnityEngine.UI.Text>("TWZ").text));
        IOcontrol.IO.wz = 2;
        // From z 2, FindEmptyToEast ends at wx 2, next to the taken (1, 2).
        game.Run("click FindEmptyToEast");
        Assert.True(Engine.RunUntil(() => IOcontrol.IO.wx == 2, 5, true));
    }
}

public class SaveBuildTests
{
    static Firebase.Database.DatabaseReference Db => Firebase.Database.FirebaseDatabase.DefaultInstance.RootReference;
    static readonly HttpClient http = new();
    static string Records(int x, int z) => http.GetStringAsync($"{Game.Backend()}/getdatas.php?wx={x}&wz={z}").Result;

    /// <summary>
    /// Sets the player's cell, then waits up to 2 s until datas[1, 1] has this x or, for a cell
    /// with nothing stored, no item url.
    /// </summary>
    static void At(Game game, int x, int z)
    {
        (IOcontrol.IO.wx, IOcontrol.IO.wz) = (x, z);
        game.Frames(1);
        game.Until(() => WorldDataManager.instance.datas[1, 1].coordinate_x == x || WorldDataManager.instance.datas[1, 1].item_url == null, 2);
    }

    static void SaveOne(Game game, string popup)
    {
        // Saves a build named house with category 1, then compares the last Popup line with the
        // expected text. TrimEnd drops the carriage return left over when lines end in CRLF.
        FirebaseManager.FS.SaveOneButton(new FileManager.FileSaveData { fileName = "house", category = 1 });
        Assert.Equal("Popup: " + popup, game.Output.Split('\n').Last(l => l.StartsWith("Popup:")).TrimEnd('\r'));
    }

    [Fact]
    public void SaveOneRefusesEachCaseThenStoresTheBuildEverywhereAndModifyRewritesIt()
    {
        using var game = new Game();
        // Saves house to the local folder before any database save.
        game.Run("click Btn_FileMenu", "type inputNameTxt house", "click LOCAL FOLDER");
        SaveOne(game, "please log in");
        FirebaseTests.Register(game, "save@mail.example");
        var uid = FirebaseManager.FS.User.UserId;
        FirebaseTests.Login(game, "save@mail.example");
        // Refusals in order: the home cell (0, 0), an x or z beyond ±10000, a cell within ±25, and
        // at (30, 30) the daily limit while the user's pay is unset.
        foreach (var (x, z, popup) in new[] { (0, 0, "홈화면좌표(0,0)에는 저장할 수 없습니다."), (10001, 30, "+-10000 초과하여 저장할 수 없습니다."), (30, -10001, "+-10000 초과하여 저장할 수 없습니다."), (5, 5, "+-25 이내에는 저장할 수 없습니다."), (30, 30, "오늘 저장가능 개수를 초과하였습니다.") })
        {
            At(game, x, z);
            SaveOne(game, popup);
        }
        // Setting pay to 5 and signing in again lets the same save at (30, 30) succeed.
        Db.Child("users").Child(uid).Child("pay").SetValueAsync(5);
        FirebaseTests.Login(game, "save@mail.example");
        SaveOne(game, "현재 위치로 데이터 베이스에 저장되었습니다");
        var cell = Db.Child("datas").Child("30").Child("30").GetValueAsync().Result;
        Assert.Equal("house", cell.Child("itemname").Value);
        var url = (string)cell.Child("url").Value;
        // The url begins with the email, a nine-digit counter and the build name.
        Assert.StartsWith("save@mail.example000000001-house.xml", url);
        // One save raises the user's xp to 1.
        Assert.Equal(1L, Db.Child("users").Child(uid).Child("xp").GetValueAsync().Result.Value);
        // The file appears under that url in the storage folder, and the reloaded cell points at
        // it.
        game.Until(() => File.Exists(Path.Combine(Environment.GetEnvironmentVariable("FIREBASE_STORAGE_DIR"), url)));
        game.Until(() => WorldDataManager.instance.datas[1, 1].item_url == url);
        Assert.Contains("\"item_category\":\"2\"", Records(30, 30));
        Assert.False(Game.Obj("findUI").activeSelf);

        // Saving again onto the occupied cell asks to replace. Clicking modify rewrites the record
        // and hides the modify button.
        SaveOne(game, "대체하시겠습니까?");
        game.Run("click modify");
        Assert.Contains("Popup: 현재 위치의 데이타가 수정되었습니다 ", game.Output);
        Assert.False(Game.Obj("modify").activeSelf);
        game.Until(() => game.Output.Contains("updated"));
    }

    [Fact]
    public void OlderSaveButtonWritesThenUpdatesAndTheOverwriteSwitchMarksItPaid()
    {
        using var game = new Game();
        // Without sign-in, SaveDataButton writes its refusal to helpTXT rather than to a popup.
        game.Run("click SaveDataButton");
        Assert.Equal("please log in", Game.Get<UnityEngine.UI.Text>("helpTXT").text);
        game.Run("click Btn_FileMenu", "type inputNameTxt old", "click LOCAL FOLDER");
        FirebaseTests.Register(game, "older@mail.example");
        FirebaseTests.Login(game, "older@mail.example");
        At(game, 70, 70);
        // The older save writes itemname old under datas/70/70.
        game.Run("click SaveDataButton");
        Assert.Equal("old", Db.Child("datas").Child("70").Child("70").GetValueAsync().Result.Child("itemname").Value);
        game.Until(() => WorldDataManager.instance.datas[1, 1].item_url != null);
        // SetisSave sets isSave, and the backend record for (70, 70) gets pay 1.
        game.Run("click SetisSave");
        game.Until(() => Records(70, 70).Contains("\"pay\":1"));
        Assert.True(FirebaseManager.FS.isSave);
    }
}
