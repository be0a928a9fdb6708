/*
 * Connects a Unity scene to Firebase Authentication, Realtime Database and Storage for a world of
 * blocks addressed by integer cells (wx, wz). Login and registration coroutines sign a user in and
 * write profile values under "users/<uid>". The save methods check the current cell, write a
 * record under "datas/<wx>/<wz>", pass a copy to DataBaseManager and upload a local XML file to
 * Storage. Read coroutines fetch cell records, either to fill UI fields or to build named scene
 * folders and download the file the record points to. Shared fields such as User, DBreference,
 * fireUrl, xpcount and isCheckRead carry state between these steps, so InitializeFirebase must
 * have run and a user must be signed in before any save or user-data call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using TMPro;
using System.Linq;

using Firebase.Storage;
using System.Threading.Tasks;
using System;
using System.IO;

public class FirebaseManager : MonoBehaviour
{
    /// <summary>
    /// Holds the uniLogin component that Login calls before the Firebase sign-in starts.
    /// </summary>
    public GameObject firebaseCanvas;
    /// <summary>
    /// Hidden after a successful save in SaveOneButton and SaveDataButton.
    /// </summary>
    public GameObject userDataUI;

    // for User XY  
    public Text TWX;
    /// <summary>
    /// The save methods pass TWX and TWZ text to int.Parse to get the cell they write, so both must
    /// hold integers or a FormatException is thrown at the point of parsing.
    /// </summary>
    public Text TWZ;
    /// <summary>
    /// Supplies the local XML file name that uploadfile reads; SaveOneButton overwrites it with the
    /// chosen file's name before uploading.
    /// </summary>
    public Text inputNameTxt;
    /// <summary>
    /// Copies of IOcontrol.IO.wx and wz, refreshed at the start of UpdateStatus, UpdateRead,
    /// SaveOneButton and SaveDataButton; the coroutines' own wx and wz parameters hide these fields
    /// inside their bodies.
    /// </summary>
    int wx, wz;

    /// <summary>
    /// Passed to DataBaseManager.CheckDB as its second argument; SetisSave sets it to false only
    /// for the length of its own CheckDB call.
    /// </summary>
    public bool isSave = false;
    [Header("Firebase")]
    public DependencyStatus dependencyStatus;
                    public FirebaseAuth auth;
                    public FirebaseUser User;
    /// <summary>
    /// Null until InitializeFirebase runs after the dependency check, so any coroutine that calls
    /// Child on it earlier throws a NullReferenceException.
    /// </summary>
    public DatabaseReference DBreference;

    [Header("Login")]
    public TMP_InputField emailLoginField;
    public TMP_InputField passwordLoginField;
    public TMP_Text warningLoginText;
    public TMP_Text confirmLoginText;

    [Header("Register")]
    public TMP_InputField usernameRegisterField;
    public TMP_InputField emailRegisterField;
    public TMP_InputField passwordRegisterField;
    public TMP_InputField passwordRegisterVerifyField;
    public TMP_Text warningRegisterText;

    [Header("UserData")]
    public TMP_InputField usernameField;
    public Text usernameTXT;
    public TMP_InputField urlField;
    public TMP_InputField xpField;
    public Text xpTXT;
    public TMP_InputField killsField;
    public TMP_InputField deathsField;
    public TMP_InputField payField;
    public TMP_InputField categoryField;

    /// <summary>
    /// payDrop.value is stored as the record's pay; categoryDrop.value is stored as category by
    /// SaveDataButton and sent to CheckDB plus one.
    /// </summary>
    public Dropdown payDrop;
    public Dropdown categoryDrop;


    /// <summary>
    /// Prefab cloned once per user row under scoreboardContent by LoadScoreboardData.
    /// </summary>
    public GameObject scoreElement;
    public Transform scoreboardContent;

    /// <summary>
    /// RegisterButton refuses to start registration unless this toggle is on.
    /// </summary>
    public Toggle checkmark;

    FirebaseStorage storage;
    /// <summary>
    /// Reassigned by uploadfile and getfile just before each transfer starts, so it always points
    /// at the most recent path.
    /// </summary>
    StorageReference reference;
    /// <summary>
    /// Loaded from users/&lt;uid&gt;/xp in LoadUserData, raised by one before each new save and
    /// written back through UpdateXp. It is formatted as nine lowercase hex digits in the Storage
    /// file name, so 25 becomes "000000019".
    /// </summary>
    public int xpcount;
    /// <summary>
    /// Assigned in Start, so scripts that read it before this object's Start runs see null.
    /// </summary>
    public static FirebaseManager FS;

    /// <summary>
    /// An empty text is taken as "not logged in" by both save methods. Login fills it and
    /// SignOutButton clears it.
    /// </summary>
    public Text logedEmail;
    public Text helpTXT;
    /// <summary>
    /// Filled from a cell record by OnlyRead when that cell has data.
    /// </summary>
    public UserTest presentData;

    /// <summary>
    /// Parent for new "WX&lt;n&gt;" column folders that makeFolder creates.
    /// </summary>
    public Transform otherblocks_parent;
    /// <summary>
    /// CheckRead sets false when the read fails or the cell holds no value, and true when a value
    /// exists. FindEmpty and FindEmptyToEast poll it.
    /// </summary>
    bool? isCheckRead = true;   // null while CheckRead's lookup runs

    /// <summary>
    /// OnlyRead sets "nourl" when the current cell is empty. In Firebase mode the save methods
    /// treat "nourl" as a free cell, so the check is only as fresh as the last UpdateRead.
    /// </summary>
    public string fireUrl;

    public string fireName;

    /// <summary>
    /// SaveOneButton parses this and todayCount and refuses to save when userPay is not greater
    /// than todayCount. With userPay "3" and todayCount "3" the save is refused; with "3" and "2"
    /// it goes ahead.
    /// </summary>
    public Text userPay;      // set profile
    public Text todayCount;   // count for todat in panel

    [SerializeField] GameObject loginBtn;
    [SerializeField] GameObject signOutBtn;
    /// <summary>
    /// Shown by SaveOneButton when the occupied cell belongs to the same email, and hidden again by
    /// modify and SetisSave.
    /// </summary>
    [SerializeField] GameObject ModifyBtn;

    /// <summary>
    /// Set by SaveOneButton so that modify can rebuild the same file name and category later.
    /// </summary>
    private FileManager.FileSaveData fileSaveData;

    private void Start()
    {
        FS = this;
        // Both fields start at "0" before any user data is loaded.
        payField.text = "0";
        categoryField.text = "0";
        presentData = new UserTest();
        isSave = true;
    }

    void Update()
    {
    }

    /// <summary>
    /// One MapData instance is reused for every save. Each save path overwrites the fields it sets
    /// before calling CheckDB, and fields a path does not set keep the previous save's values; for
    /// example, SaveDataButton leaves preitem_url as it was.
    /// </summary>
    private MapData _tempData = new MapData();


    /// <summary>
    /// Storage is taken before the dependency check, but auth and the database root are set only
    /// after the check reports success. The ContinueWith continuation runs without a Unity
    /// scheduler, so InitializeFirebase may run off the main thread.
    /// </summary>
    private void Awake()
    {
        storage = FirebaseStorage.DefaultInstance;
        //Check that all of the necessary dependencies for Firebase are present on the system
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            dependencyStatus = task.Result;

            // Any status other than Available leaves auth and DBreference null, and later database
            // calls fail.
            if (dependencyStatus == DependencyStatus.Available)
            {
                //If they are avalible Initialize Firebase
                InitializeFirebase();
            }
            else
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
    }

    /// <summary>
    /// Requests the 3x3 block of cells around the current cell, skipping any cell whose
    /// "WX&lt;x&gt;WZ&lt;z&gt;" folder already exists in the scene. The index i maps to dx = i % 3
    /// - 1 and dz = 1 - i / 3. For example, with wx 5 and wz 7, i = 2 reads cell (6, 8) and i = 6
    /// reads (4, 6). The same index is passed as seq.
    /// </summary>
    public void UpdateStatus()
    {

                wx = IOcontrol.IO.wx;
                wz = IOcontrol.IO.wz;

        // Each case starts its read coroutine at once without waiting, so the nine reads run at
        // the same time and finish in any order.
        for (int i=0; i<9; i++)
        {
            switch (i)
            {
                case 0:
                    // The existence check uses the folder name that makeFolder gives a cell, so
                    // cells that were already built are not requested again.
                    if(GameObject.Find("WX" + (wx-1).ToString() + "WZ" + (wz+1).ToString())==null)
                    StartCoroutine(read(wx - 1, 0, wz + 1, 0));
                    break;

                case 1:
  
                    if(GameObject.Find("WX" + (wx).ToString() + "WZ" + (wz+1).ToString()) == null)
                   StartCoroutine(read(wx, 0, wz + 1, 1));
                    break;


                case 2:

                    if(GameObject.Find("WX" + (wx + 1).ToString() + "WZ" + (wz + 1).ToString()) == null)
                    StartCoroutine(read(wx + 1, 0, wz + 1, 2));
                    break;

                case 3:

                    if (GameObject.Find("WX" + (wx - 1).ToString() + "WZ" + (wz - 0).ToString()) == null)
                        StartCoroutine(read(wx - 1, 0, wz + 0, 3));
                    break;

                case 4:
                    if(GameObject.Find("WX" + (wx).ToString() + "WZ" + (wz - 0).ToString()) == null)
                        StartCoroutine(read(wx, 0, wz + 0, 4));
                    break;

                case 5:
                    if(GameObject.Find("WX" + (wx + 1).ToString() + "WZ" + (wz + 0).ToString()) == null)
                    StartCoroutine(read(wx + 1, 0, wz + 0, 5));
                    break;

                case 6:
                    if(GameObject.Find("WX" + (wx - 1).ToString() + "WZ" + (wz - 1).ToString()) == null)
                        StartCoroutine(read(wx - 1, 0, wz - 1, 6));
                    break;

                case 7:
                    if(GameObject.Find("WX" + (wx).ToString() + "WZ" + (wz - 1).ToString()) == null)
                        StartCoroutine(read(wx, 0, wz - 1, 7));
                    break;

                case 8:
                    if (GameObject.Find("WX" + (wx + 1).ToString() + "WZ" + (wz - 1).ToString()) == null)
                     StartCoroutine(read(wx + 1, 0, wz - 1, 8));
                    break;
            }
        }
    }

    // only read  with Firebase Server 

    public void UpdateRead()          
    {

        // Refreshes only the current cell's record into the UI fields, fireUrl and fireName; it
        // builds no scene objects.
        wx = IOcontrol.IO.wx;
        wz = IOcontrol.IO.wz;

        StartCoroutine(OnlyRead(wx,wz));
    }

    /// <summary>
    /// Reports through isCheckRead rather than a return value, because a coroutine cannot return a
    /// result. The caller must set isCheckRead to null before starting it to see when it is done.
    /// </summary>
    private IEnumerator CheckRead(int wx, int wz)
    {

            var DBTask = DBreference.Child("datas").Child(wx.ToString()).Child(wz.ToString()).GetValueAsync();

            yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

            // A failed read is handled like an empty cell, so the search loops also stop on a cell
            // whose read failed.
            if (DBTask.Exception != null)
            {

                Debug.LogWarning(message: $"정보가 없다.Failed to register task with {DBTask.Exception}");
               
                isCheckRead = false;
            }

            else if (DBTask.Result.Value == null)

            {
                isCheckRead = false;
               
                Debug.LogWarning("정보가 null이다.");
            }
            else
            {
               
               Debug.LogWarning("정보가 있다.");

                isCheckRead = true;
            }
        }

    /// <summary>
    /// Reads the cell at datas/&lt;wx&gt;/&lt;wz&gt; and only logs whether it failed, was empty or
    /// held data; nothing is stored.
    /// </summary>
    private IEnumerator ServerInfoRead(int wx, int wz)
    {


        var DBTask = DBreference.Child("datas").Child(wx.ToString()).Child(wz.ToString()).GetValueAsync();

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {

            Debug.LogWarning(message: $"정보가 없다.Failed to register task with {DBTask.Exception}");
        }

        else if (DBTask.Result.Value == null)

        {
            Debug.LogWarning("정보가 null이다.");
        }
        else
        {

            Debug.LogWarning("정보가 있다.");
        }

    }


    /// <summary>
    /// Fills the UI and shared fields from the record of one cell. If the read throws, the fields,
    /// presentData and fireUrl keep their previous values.
    /// </summary>
    private IEnumerator OnlyRead(int wx, int wz)
    {
        var DBTask = DBreference.Child("datas").Child(wx.ToString()).Child(wz.ToString()).GetValueAsync();

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {

            Debug.LogWarning(message: $"정보가 없다.Failed to register task with {DBTask.Exception}");

        }

        else if (DBTask.Result.Value == null)

        {
            Debug.LogWarning("정보가 null이다.");

            // An empty cell resets the fields and sets the "nourl" and "nodatabase" markers that
            // the save methods test.
            xpField.text = "0";
            killsField.text = "0";
            deathsField.text = "0";
            fireUrl = "nourl";
            fireName = "nodatabase";
        }
        else
        {

            Debug.LogWarning("정보가 있다.");
            DataSnapshot dataSnapshot = DBTask.Result;

            // The cell's wy, pay and category values go into the xp, kills and deaths fields.
            // Every child read in this branch must exist, because a missing child's Value is null
            // and calling ToString on it throws.
            xpField.text = dataSnapshot.Child("wy").Value.ToString();
            killsField.text = dataSnapshot.Child("pay").Value.ToString();
            deathsField.text = dataSnapshot.Child("category").Value.ToString();


            presentData.itemname = dataSnapshot.Child("itemname").Value.ToString();
            presentData.url = dataSnapshot.Child("url").Value.ToString();
            presentData.email = dataSnapshot.Child("email").Value.ToString();
            presentData.username = dataSnapshot.Child("username").Value.ToString();
            presentData.uid = dataSnapshot.Child("uid").Value.ToString();
            // The coordinates are stored as numbers or strings in the database and are parsed back
            // to int here; non-numeric text throws a FormatException.
            presentData.wx = int.Parse(dataSnapshot.Child("wx").Value.ToString());
            presentData.wy = int.Parse(dataSnapshot.Child("wy").Value.ToString());
            presentData.wz = int.Parse(dataSnapshot.Child("wz").Value.ToString());

            fireUrl = dataSnapshot.Child("url").Value.ToString();
            fireName = dataSnapshot.Child("itemname").Value.ToString();

        }
    }




    /// <summary>
    /// Builds the scene folder and labels for one cell that has data, then starts the download of
    /// the file its url names. canMove is set to true after every read, whether it failed, was
    /// empty or held data.
    /// </summary>
    private IEnumerator read(int wx, int wy, int wz, int seq)
    {
        var DBTask = DBreference.Child("datas").Child(wx.ToString()).Child(wz.ToString()).GetValueAsync();

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {

            Debug.LogWarning(message: $"정보가 없다.Failed to register task with {DBTask.Exception}");
        }

        else if (DBTask.Result.Value == null)

        {
            Debug.LogWarning("정보가 null이다.");
        }
        else
        {

            Debug.LogWarning("정보가 있다.");
       
            DataSnapshot dataSnapshot = DBTask.Result;

            // The same url value is shown as label text and used as the Storage path and local
            // file name in getfile.
            makeFolder(wx, wz, dataSnapshot.Child("url").Value.ToString(), dataSnapshot.Child("itemname").Value.ToString(),dataSnapshot.Child("username").Value.ToString());
            getfile(wx, wz, dataSnapshot.Child("url").Value.ToString(), seq);
          
        }
        // With nine reads from UpdateStatus, canMove is set on the first one to finish, not the
        // last.
        IOcontrol.IO.canMove = true;


    }

    /// <summary>
    /// Keeps the hierarchy otherblocks_parent / "WX&lt;twx&gt;" / "WX&lt;twx&gt;WZ&lt;twz&gt;",
    /// cloning the object tagged GameObjectFolder for each new level, then adds three text labels
    /// for url, item name and user name.
    /// </summary>
    public void makeFolder(int twx, int twz, string url, string itemname, string username)
    {

        // When the column folder already exists, only a missing cell folder is created.
        if (GameObject.Find("WX" + twx.ToString()) != null) 
        {
            if (GameObject.Find("WX" + twx.ToString() + "WZ" + twz.ToString()) == null)
            {
                var folder = Instantiate(GameObject.FindWithTag("GameObjectFolder"), GameObject.Find("WX" + (twx).ToString()).transform);
                folder.name = "WX" + twx.ToString() + "WZ" + twz.ToString();
            }
        }
        else
        {
  
            // When the column is missing, the column and then the cell folder are created; the
            // second Find finds the column just named.
            var wxfolder = Instantiate(GameObject.FindWithTag("GameObjectFolder"), otherblocks_parent);
            wxfolder.name = "WX" + twx.ToString();
            var folder = Instantiate(GameObject.FindWithTag("GameObjectFolder"), GameObject.Find("WX" + (twx).ToString()).transform);
            folder.name = "WX" + twx.ToString() + "WZ" + twz.ToString();
        }


        // The labels are created on every call, even when the cell folder already existed;
        // UpdateStatus avoids repeats by skipping cells whose folder it finds.
        var nameObject = Instantiate(Resources.Load("Block/nameObject"), GameObject.Find("WX" + twx.ToString() + "WZ" + twz.ToString()).transform) as GameObject;
        // All three labels share one local position. For twx 2 and twz -1 it is (2*200-92, 0,
        // -1*200+97) = (308, 0, -103).
        nameObject.transform.localPosition = new Vector3(twx * 200f - 92, 0, twz * 200f + 97);
        nameObject.name = "WX" + twx.ToString() + "WZ" + twz.ToString() + "url";
        nameObject.GetComponent<TMP_Text>().text = url;

        var nameObject2 = Instantiate(Resources.Load("Block/nameObject"), GameObject.Find("WX" + twx.ToString() + "WZ" + twz.ToString()).transform) as GameObject;
        nameObject2.transform.localPosition = new Vector3(twx * 200f - 92, 0, twz * 200f + 97);
        nameObject2.name = "WX" + twx.ToString() + "WZ" + twz.ToString() + "itemname";
        nameObject2.GetComponent<TMP_Text>().text = itemname;

        var nameObject3 = Instantiate(Resources.Load("Block/nameObject"), GameObject.Find("WX" + twx.ToString() + "WZ" + twz.ToString()).transform) as GameObject;
        nameObject3.transform.localPosition = new Vector3(twx * 200f - 92, 0, twz * 200f + 97);
        nameObject3.name = "WX" + twx.ToString() + "WZ" + twz.ToString() + "username";
        nameObject3.GetComponent<TMP_Text>().text = username;




}


    /// <summary>
    /// Uploads persistentDataPath/myblocks/&lt;inputNameTxt&gt;.xml to the Storage path strDate.
    /// The method returns before the transfer ends, and the result is only logged.
    /// </summary>
    public void uploadfile(string strDate)
    {
        reference = storage.RootReference.Child("/" + strDate);

        string url = "file://" + Application.persistentDataPath + "/myblocks/" + inputNameTxt.text + ".xml";

        reference.PutFileAsync(url).ContinueWith(task =>
        {
            if (task.IsCompletedSuccessfully)
            {
                Debug.Log("successful");
            }
            else
            {
                Debug.LogError(task.Exception);
            }
            return;
        });
    }


    /// <summary>
    /// Returns true only when relativePath, resolved against basePath, stays inside basePath. For
    /// base "/data", "a/b.xml" gives "/data/a/b.xml" and is accepted, while "../x" gives "/x" and
    /// is rejected.
    /// </summary>
    private static bool IsInsideFolder(string basePath, string relativePath)
    {
        try
        {
            // The root gets exactly one trailing separator, so a sibling such as "/data2/f" cannot
            // match the prefix "/data".
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, relativePath));
            // Ordinal comparison matches characters exactly, with no culture or case rules.
            return full.StartsWith(root, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            // Any path GetFullPath cannot resolve is treated as outside the folder.
            return false;
        }
    }

    /// <summary>
    /// Downloads the Storage object tranStrName to persistentDataPath/tranStrName, after checking
    /// that the name stays inside that folder. The download runs in the background, and its result
    /// is only logged.
    /// </summary>
    public void getfile(int wx, int wz,string tranStrName, int seq2)
    {
        if (!IsInsideFolder(Application.persistentDataPath, tranStrName))
        {
            Debug.LogWarning("invalid file name: " + tranStrName);
            return;
        }

        reference = storage.RootReference.Child("/" + tranStrName);

        var url = "file://" + Application.persistentDataPath + "/" + tranStrName;

        // The continuation runs without a Unity scheduler, so it only logs and touches no scene
        // objects.
        reference.GetFileAsync(url).ContinueWith(task => {
            if (task.IsCompletedSuccessfully)
            {
                Debug.Log("successfully downloaded");
                Debug.Log("wx = " + IOcontrol.IO.wx.ToString() + "wz =" + IOcontrol.IO.wz.ToString());
            }
            else
            {
                Debug.LogError(task.Exception);
            }
            return;
        });
    }

    /// <summary>
    /// Called from the dependency-check continuation. After it runs, auth and DBreference are ready
    /// for every coroutine below.
    /// </summary>
    void InitializeFirebase()
    {
        Debug.Log("Setting up Firebase Auth");
        //Set the authentication instance object
        auth = FirebaseAuth.DefaultInstance;
        DBreference = FirebaseDatabase.DefaultInstance.RootReference;
    }

    



    public void ClearLoginFeilds()
    {
        emailLoginField.text = "";
        passwordLoginField.text = "";
    }

    public void ClearRegisterFeilds()
    {
        usernameRegisterField.text = "";
        emailRegisterField.text = "";
        passwordRegisterField.text = "";
        passwordRegisterVerifyField.text = "";
    }

    //Function for the login button
    public void LoginButton()
    {
        Debug.Log("real startcoroutin login!!");
        //Call the login coroutine passing the email and password
        StartCoroutine(Login(emailLoginField.text, passwordLoginField.text));
    }
    //Function for the register button
    public void RegisterButton()
    {

        // Registration needs the terms toggle to be on; otherwise a popup is shown and nothing is
        // sent.
        if (!checkmark.isOn)
        {
            Save.SA.PopupMessage("이용약관에 동의해 주세요.");
            return;
        }

        //Call the register coroutine passing the email, password, and username
        StartCoroutine(Register(emailRegisterField.text, passwordRegisterField.text, usernameRegisterField.text));
    }

    /// <summary>
    /// Signs out of Firebase, clears logedEmail so that both save methods refuse to save, and
    /// returns the UI to the login screen.
    /// </summary>
    public void SignOutButton()
    {
        auth.SignOut();
        logedEmail.text = "";
        loginBtn.SetActive(true);
        UIManager.instance.LoginScreen();
        UIManager.instance.ClearEmailUI();
        ClearRegisterFeilds();
    }

    public void FirstLoginButton()
    {
        UIManager.instance.LoginScreen();
    }

    /// <summary>
    /// Replaces the whole node at datas/&lt;wx&gt;/&lt;wz&gt; with the JSON of a UserTest built
    /// from the arguments, so any existing record at that cell is overwritten rather than merged.
    /// </summary>
    private IEnumerator write(int wx, int wy, int wz, string Titemname, string email, string uid, string username, string url,int tpay, int tcategory)
    {
        //Set the currently logged in user xp
        var DBTask = DBreference.Child("datas").Child(wx.ToString()).Child(wz.ToString()).SetRawJsonValueAsync(JsonUtility.ToJson(new UserTest(wx, wy, wz, Titemname, email, uid, username, url,tpay,tcategory)));

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
    }







    /// <summary>
    /// Saves the chosen file at the current cell. The checks run in order and the first one that
    /// fails shows a popup and returns: logged in, not cell (0,0), |wx| and |wz| within 10000, the
    /// ±25 square only for certain accounts, and the daily limit. The checks use IOcontrol's cell,
    /// while the record is written at the cell parsed from TWX and TWZ.
    /// </summary>
    public void SaveOneButton(FileManager.FileSaveData data)
    {
        fileSaveData = data;
        wx = IOcontrol.IO.wx;
        wz = IOcontrol.IO.wz;

        string fileName = data.fileName;
        inputNameTxt.text = data.fileName;

        if (logedEmail.text == "")
        {
            Save.SA.PopupMessage("please log in");
            return;
        }

        if (wx == 0 && wz == 0)
        {
            Save.SA.PopupMessage("홈화면좌표(0,0)에는 저장할 수 없습니다.");
            return;
        }

        if (wx > 10000 || wx < -10000)
        {
            Save.SA.PopupMessage("+-10000 초과하여 저장할 수 없습니다.");
            return;
        }

        if (wz > 10000 || wz < -10000)
        {
            Save.SA.PopupMessage("+-10000 초과하여 저장할 수 없습니다.");
            return;
        }

        if (wx >= -25 && wx <= 25 && wz >= -25 && wz <= 25)
        {
            // Inside the square where both coordinates are between -25 and 25, only six fixed
            // account emails may save.
            if( User.Email != "owner1@mail.example" && User.Email != "owner2@mail.example" &&
                User.Email != "owner3@mail.example" && User.Email !="owner4@mail.example" &&
                User.Email !="owner5@mail.example" && User.Email != "owner6@mail.example")
            {
                Save.SA.PopupMessage("+-25 이내에는 저장할 수 없습니다.");
                return;
            }
        }

       // Both texts must hold integers; userPay is filled by LoadUserData.
       if(int.Parse(userPay.text) <=  int.Parse(todayCount.text)) 
        {
            Save.SA.PopupMessage("오늘 저장가능 개수를 초과하였습니다.");
            return;
        }

        Debug.Log("obdafenUser.Email =" + User.Email);
        xpcount++;
        string TstrDate = User.Email + xpcount.ToString("x9") + "-" + fileName + ".xml";

        // Hands the current XML document and its target name to the uploader component on
        // mySavingData.
        mySavingData.GetComponent<XmlUploadScript>().docu = Save.SA.xmlDoc;

        mySavingData.GetComponent<XmlUploadScript>().file_name = TstrDate;

        Debug.Log("syjxmldoc");

        _tempData.item_name = fileName;
        // The dropdown's zero-based category is sent to CheckDB as a one-based string, so index 0
        // becomes "1".
        _tempData.item_category = (data.category + 1).ToString();
        _tempData.item_owner = User.DisplayName;
        _tempData.user_uid = User.UserId;
        _tempData.email = User.Email;
        _tempData.pay = IOcontrol.IO.presentPay;
        _tempData.preitem_url = IOcontrol.IO.preitem_url;
        _tempData.coordinate_x = int.Parse(TWX.text);
        _tempData.coordinate_y = 0;
        _tempData.coordinate_z = int.Parse(TWZ.text);

        // A cell counts as free when Firebase mode has the "nourl" marker from the last OnlyRead,
        // or when SQL mode finds no item_url in WorldDataManager.datas[1,1].
        if ((ToggleSwitch.isFirebase && fireUrl == "nourl") || (ToggleSwitch.isSQL && WorldDataManager.instance.datas[1, 1].item_url ==null))
        {
            Debug.Log("데이타가 없어서 저장과정 수행 do process =");

                // These coroutines and the upload start together and finish in any order.
                // UpdateVersion(0) and UpdateCategory(0) reset those user values.
                StartCoroutine(write(int.Parse(TWX.text), 0, int.Parse(TWZ.text), fileName, User.Email, User.UserId, User.DisplayName, TstrDate,payDrop.value, data.category));
                StartCoroutine(UpdateUsernameAuth(usernameField.text));
                StartCoroutine(UpdateUsernameDatabase(usernameField.text));
                StartCoroutine(UpdateXp(xpcount));
                StartCoroutine(UpdateVersion(0));
                StartCoroutine(UpdateCategory(0));
                uploadfile(TstrDate);

            userDataUI.SetActive(false);

                // TimeDelay is not awaited; it returns at once and refreshes the current and
                // nearby cells about five seconds later.
                TimeDelay();

                Save.SA.findUI.SetActive(false);

            Debug.Log("syjtestsavedb" + _tempData.img_url);

            DataBaseManager.instance.CheckDB(_tempData, isSave);

            Save.SA.PopupMessage("현재 위치로 데이터 베이스에 저장되었습니다");

            getCountScript.instance.FuncGetCount();
        }
        else
        {
            Debug.Log("데이타가 있어서 수정할지 판단 do modify? =");

            Save.SA.PopupMessage("현재 위치에는 다른 블록이 저장되어 있습니다.수정할까?");

            // Only the owner of the stored record, matched by email, is offered the replace button
            // that calls modify.
            if (WorldDataManager.instance.datas[1,1].email == User.Email )
            {
                  Save.SA.PopupMessage("대체하시겠습니까?");
                ModifyBtn.SetActive(true);
            }
            else
            {
                  Save.SA.PopupMessage("현재 위치에 다른 물체가 있습니다 ");
            }
        }

    }

    /// <summary>
    /// Overwrites the current cell with the file chosen in the last SaveOneButton call. xpcount is
    /// not raised here, so the Storage name matches the one SaveOneButton built for the same file.
    /// </summary>
    public void modify()
    {
        string fileName  = fileSaveData.fileName;
        string TstrDate = User.Email + xpcount.ToString("x9") + "-" + fileName + ".xml";

        StartCoroutine(write(int.Parse(TWX.text), 0, int.Parse(TWZ.text), fileName, User.Email, User.UserId, User.DisplayName, TstrDate, payDrop.value, fileSaveData.category));
        // Unlike SaveOneButton, this also writes the itemlist entry for the file name.
        StartCoroutine(writeSeq(int.Parse(TWX.text), 0, int.Parse(TWZ.text), TstrDate, 0));

        StartCoroutine(UpdateUsernameAuth(usernameField.text));
                StartCoroutine(UpdateUsernameDatabase(usernameField.text));
                StartCoroutine(UpdateXp(xpcount));
                StartCoroutine(UpdateVersion(0));
                StartCoroutine(UpdateCategory(0));
                uploadfile(TstrDate);

        // Sends the _tempData filled by the last SaveOneButton call, with false as the save flag.
        DataBaseManager.instance.CheckDB(_tempData, false);

        Save.SA.PopupMessage("현재 위치의 데이타가 수정되었습니다 ");
        ModifyBtn.SetActive(false);
        

    }

    /// <summary>
    /// Uses the same cell checks as SaveOneButton but shows messages in helpTXT, allows the ±25
    /// square for a single account and has no daily limit. The name and category come from
    /// inputNameTxt and categoryDrop.
    /// </summary>
    public void SaveDataButton()
    {
        wx = IOcontrol.IO.wx;
        wz = IOcontrol.IO.wz;

        if (logedEmail.text == "")
        {
            helpTXT.text = "please log in";
            return;
        }

        if (wx == 0 && wz == 0)
        {
            helpTXT.text = "홈화면좌표(0,0)에는 저장할 수 없습니다.";
            return;
        }


        if (wx > 10000 || wx < -10000)
        {
            helpTXT.text = "+-10000 초과하여 저장할 수 없습니다.";
            return;
        }

        if (wz > 10000 || wz < -10000 )
        {
            helpTXT.text = "+-10000 초과하여 저장할 수 없습니다.";
            return;
        }

        if (wx >= -25 && wx <= 25 && wz >= -25 && wz <= 25 )
        {
            if (User.Email != "owner2@mail.example")
            {
                helpTXT.text = "+-25 이내에는 저장할 수 없습니다.";
                return;
            }
        
        }


        if ((ToggleSwitch.isFirebase && fireUrl == "nourl") || ( ToggleSwitch.isSQL &&    WorldDataManager.instance.datas[1,1].item_url ==null))
        {

            // The results are thrown away; these calls only make non-numeric text throw before
            // anything is written.
            int.Parse(TWX.text);
            int.Parse(TWZ.text);

            xpcount++;
            string TstrDate = User.Email + xpcount.ToString("x9") + "-" + inputNameTxt.text + ".xml";
            StartCoroutine(write(int.Parse(TWX.text), 0, int.Parse(TWZ.text), inputNameTxt.text, User.Email, User.UserId, User.DisplayName, TstrDate,payDrop.value, categoryDrop.value));
            StartCoroutine(writeSeq(int.Parse(TWX.text), 0, int.Parse(TWZ.text), TstrDate, 0));

            mySavingData.GetComponent<XmlUploadScript>().docu = Save.SA.xmlDoc;
            mySavingData.GetComponent<XmlUploadScript>().file_name = TstrDate;


            StartCoroutine(UpdateUsernameAuth(usernameField.text));
            StartCoroutine(UpdateUsernameDatabase(usernameField.text));
            StartCoroutine(UpdateXp(xpcount));
            // The version and category values come from the kills and deaths fields, which must
            // hold integers.
            StartCoroutine(UpdateVersion(int.Parse(killsField.text)));
            StartCoroutine(UpdateCategory(int.Parse(deathsField.text)));
            uploadfile(TstrDate);

            userDataUI.SetActive(false);

            Save.SA.PopupMessage("현재 위치로 데이터 베이스에 저장되었습니다");


            TimeDelay();

            Save.SA.findUI.SetActive(false);


            _tempData.item_name = inputNameTxt.text;
            _tempData.item_category = (categoryDrop.value+ 1).ToString();
            _tempData.item_owner = User.DisplayName;
            _tempData.user_uid = User.UserId;
            _tempData.email = User.Email;
            // SaveDataButton always sends pay 0, while SaveOneButton sends
            // IOcontrol.IO.presentPay.
            _tempData.pay = 0;
            _tempData.coordinate_x = int.Parse(TWX.text);
            _tempData.coordinate_y = 0;
            _tempData.coordinate_z = int.Parse(TWZ.text);


            DataBaseManager.instance.CheckDB(_tempData, isSave);

        }
        else
        {
            // On an occupied cell, nothing is written to Firebase. The counter is still raised,
            // the uploader is given a new name, and the data goes to CheckDB with false.
            Save.SA.PopupMessage("현재 위치에는 다른 블록이 저장되어 있습니다.수정할까?");

            xpcount++;
            string TstrDate = User.Email + xpcount.ToString("x9") + "-" + inputNameTxt.text + ".xml";

            mySavingData.GetComponent<XmlUploadScript>().docu = Save.SA.xmlDoc;

            mySavingData.GetComponent<XmlUploadScript>().file_name = TstrDate;


            _tempData.item_name = inputNameTxt.text;
            _tempData.item_category = (categoryDrop.value + 1).ToString();
            _tempData.item_owner = User.DisplayName;
            _tempData.user_uid = User.UserId;
            _tempData.email = User.Email;
            _tempData.pay = 0;
            _tempData.coordinate_x = int.Parse(TWX.text);
            _tempData.coordinate_y = 0;
            _tempData.coordinate_z = int.Parse(TWZ.text);


            DataBaseManager.instance.CheckDB(_tempData, false);
        }
    }

    /// <summary>
    /// Sends the current XML to DataBaseManager as a replacement, with the save flag false for this
    /// one call and pay 1. The uploader's file name is fireUrl, the url of the record last read by
    /// OnlyRead. There is no await, so the body runs through synchronously.
    /// </summary>
    public async void SetisSave()
    {
        ModifyBtn.SetActive(false);

        isSave = false;

        mySavingData.GetComponent<XmlUploadScript>().docu = Save.SA.xmlDoc;

        mySavingData.GetComponent<XmlUploadScript>().file_name = fireUrl;


        _tempData.item_name = inputNameTxt.text;
        _tempData.item_category = (categoryDrop.value + 1).ToString();
        _tempData.item_owner = User.DisplayName;
        _tempData.user_uid = User.UserId;
        _tempData.email = User.Email;
        _tempData.pay = 1;
        _tempData.coordinate_x = int.Parse(TWX.text);
        _tempData.coordinate_y = 0;
        _tempData.coordinate_z = int.Parse(TWZ.text);


        DataBaseManager.instance.CheckDB(_tempData, isSave);

        isSave = true;

    }



    /// <summary>
    /// Waits five seconds, then reloads the current cell and its neighbours. When called from the
    /// main thread, the code after the await resumes there through Unity's synchronization context,
    /// so the refresh can start coroutines.
    /// </summary>
    public async void TimeDelay()
    {

        await Task.Delay(5000);

        UpdateRead();
        UpdateStatus();
    }





    /// <summary>
    /// Searches the current column for the first free cell, starting at z = 1 and moving up to z =
    /// 9999. Each probe waits at least 500 ms. If (x,1) and (x,2) have data and (x,3) does not,
    /// IOcontrol moves to (x,3) after at least 1.5 seconds; if no cell is free, the position is not
    /// changed.
    /// </summary>
    public async void FindEmpty()
    {

        int x = IOcontrol.IO.wx;

        Debug.Log("finding....");

        for (int z = 1; z < 10000; z++)
        {
            // Null marks the probe as pending, so the loop below waits for CheckRead's answer
            // rather than reading the previous one.
            isCheckRead = null;
            StartCoroutine(CheckRead(x, z));

            // The delay comes before the test, so even a fast answer costs 500 ms for each cell.
            do await Task.Delay(500); while (isCheckRead == null);

            if (isCheckRead == false)


            {

                IOcontrol.IO.wx = x;
                IOcontrol.IO.wz = z;

                // Sets the flag back to true so later readers do not see the false left by this
                // search.
                isCheckRead = true;
                break;



            }
        }

    }

    /// <summary>
    /// Searches along x from 1 to 9999 at the current z for the first free cell, in the same way as
    /// FindEmpty, and moves IOcontrol there.
    /// </summary>
    public async void FindEmptyToEast()
    {

        int z = IOcontrol.IO.wz;

        Debug.Log("finding to East....");

        for (int x = 1; x < 10000; x++)
        {
            isCheckRead = null;
            StartCoroutine(CheckRead(x, z));

            do await Task.Delay(500); while (isCheckRead == null);

            if (isCheckRead == false)


            {

                IOcontrol.IO.wx = x;
                IOcontrol.IO.wz = z;

                isCheckRead = true;
                break;



            }
        }

    }




    public void ScoreboardButton()
    {
        StartCoroutine(LoadScoreboardData());
    }

    /// <summary>
    /// Signs in with Firebase Auth. On failure it shows a message for a known error code, or "Login
    /// Failed!" for any other code. On success it fills the email fields, starts LoadUserData,
    /// waits a fixed two seconds and then switches the UI to the logged-in screen.
    /// </summary>
    private IEnumerator Login(string _email, string _password)
    {

        firebaseCanvas.GetComponent<uniLogin>().readUserdata(_email, _password);




        //Call the Firebase auth signin function passing the email and password
        var LoginTask = auth.SignInWithEmailAndPasswordAsync(_email, _password);
        //Wait until the task completes
        yield return new WaitUntil(predicate: () => LoginTask.IsCompleted);

        if (LoginTask.Exception != null)
        {
            //If there are errors handle them
            Debug.LogWarning(message: $"Failed to register task with {LoginTask.Exception}");
            // The Firebase error is the base exception of the task's AggregateException; its
            // ErrorCode is read as an AuthError.
            FirebaseException firebaseEx = LoginTask.Exception.GetBaseException() as FirebaseException;
            AuthError errorCode = (AuthError)firebaseEx.ErrorCode;

            string message = "Login Failed!";
            switch (errorCode)
            {
                case AuthError.MissingEmail:
                    message = "Missing Email";
                    break;
                case AuthError.MissingPassword:
                    message = "Missing Password";
                    break;
                case AuthError.WrongPassword:
                    message = "Wrong Password";
                    break;
                case AuthError.InvalidEmail:
                    message = "Invalid Email";
                    break;
                case AuthError.UserNotFound:
                    message = "Account does not exist";
                 break;
            }
            warningLoginText.text = message;
        }
        else
        {
            //User is now logged in
            //Now get the result
            User = LoginTask.Result.User;
            Debug.LogFormat("User signed in successfully: {0} ({1})", User.DisplayName, User.Email);
            warningLoginText.text = "";
            confirmLoginText.text = "Logged In";
            logedEmail.text = User.Email;


            // The minimap and the daily counter are updated right after sign-in, before the user
            // data has loaded.
            MinimapManager.instance.SetEmail(User.Email);


            getCountScript.instance.FuncGetCount();

            StartCoroutine(LoadUserData());

            // This fixed wait does not wait for LoadUserData to finish; that coroutine runs on its
            // own.
            yield return new WaitForSeconds(2);

            usernameField.text = User.DisplayName;
            this.usernameTXT.text = User.DisplayName;

            UIManager.instance.ClearLoginScreen();
            UIManager.instance.logedinEmailUIScreen();

            confirmLoginText.text = "";
            loginBtn.SetActive(false);

            ClearLoginFeilds();
            ClearRegisterFeilds();
        }
    }

    /// <summary>
    /// Checks in order that the username is not empty and that the two password fields match, then
    /// creates the account, sets its display name and fills the user's database node. Each failure
    /// leaves a message in warningRegisterText.
    /// </summary>
    private IEnumerator Register(string _email, string _password, string _username)
    {
        if (_username == "")
        {
            //If the username field is blank show a warning
            warningRegisterText.text = "Missing Username";
        }
        else if (passwordRegisterField.text != passwordRegisterVerifyField.text)
        {
            //If the password does not match show a warning
            warningRegisterText.text = "Password Does Not Match!";
        }
        else
        {
            //Call the Firebase auth signin function passing the email and password
            var RegisterTask = auth.CreateUserWithEmailAndPasswordAsync(_email, _password);
            //Wait until the task completes
            yield return new WaitUntil(predicate: () => RegisterTask.IsCompleted);

            if (RegisterTask.Exception != null)
            {
                //If there are errors handle them
                Debug.LogWarning(message: $"Failed to register task with {RegisterTask.Exception}");
                FirebaseException firebaseEx = RegisterTask.Exception.GetBaseException() as FirebaseException;
                AuthError errorCode = (AuthError)firebaseEx.ErrorCode;

                string message = "Register Failed!";
                switch (errorCode)
                {
                    case AuthError.MissingEmail:
                        message = "Missing Email";
                        break;
                    case AuthError.MissingPassword:
                        message = "Missing Password";
                        break;
                    case AuthError.WeakPassword:
                        message = "Weak Password";
                        break;
                    case AuthError.EmailAlreadyInUse:
                        message = "Email Already In Use";
                        break;
               
                }
                warningRegisterText.text = message;
            }
            else
            {
                //User has now been created
                //Now get the result
                User = RegisterTask.Result.User;

                // The display name is set here and then again by UpdateUsernameAuth below.
                if (User != null)
                {
                    //Create a user profile and set the username
                    UserProfile profile = new UserProfile { DisplayName = _username };

                    //Call the Firebase auth update user profile function passing the profile with the username
                    var ProfileTask = User.UpdateUserProfileAsync(profile);
                    //Wait until the task completes
                    yield return new WaitUntil(predicate: () => ProfileTask.IsCompleted);

                    if (ProfileTask.Exception != null)
                    {
                        //If there are errors handle them
                        Debug.LogWarning(message: $"Failed to register task with {ProfileTask.Exception}");
                        warningRegisterText.text = "Username Set Failed!";
                    }


                    else
                    {
                        // Gives a new user xp 0, version 2 and category 0. These writes run at the
                        // same time while the UI returns to the login screen.
                        StartCoroutine(UpdateUsernameAuth(_username));
                        StartCoroutine(UpdateUsernameDatabase(_username));
                        StartCoroutine(UpdateXp(0));
                        StartCoroutine(UpdateVersion(2));
                        StartCoroutine(UpdateCategory(0));
                        UIManager.instance.LoginScreen();
                        warningRegisterText.text = "";
                        ClearRegisterFeilds();
                        ClearLoginFeilds();
                    }

                }
            }
        }
    }

    /// <summary>
    /// Sets the signed-in user's display name; User must not be null.
    /// </summary>
    private IEnumerator UpdateUsernameAuth(string _username)
    {
        //Create a user profile and set the username
        UserProfile profile = new UserProfile { DisplayName = _username };

        //Call the Firebase auth update user profile function passing the profile with the username
        var ProfileTask = User.UpdateUserProfileAsync(profile);
        //Wait until the task completes
        yield return new WaitUntil(predicate: () => ProfileTask.IsCompleted);

        if (ProfileTask.Exception != null)
        {
            //If there are errors handle them
            Debug.LogWarning(message: $"Failed to register task with {ProfileTask.Exception}");
        }
    }

    /// <summary>
    /// Each Update* coroutine below writes one child under users/&lt;uid&gt; and only logs a
    /// failure; User must be signed in.
    /// </summary>
    private IEnumerator UpdateUsernameDatabase(string _username)
    {
        //Set the currently logged in user username in the database
        var DBTask = DBreference.Child("users").Child(User.UserId).Child("username").SetValueAsync(_username);

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
    }

    private IEnumerator UpdateXp(int _xp)
    {
        //Set the currently logged in user xp
        var DBTask = DBreference.Child("users").Child(User.UserId).Child("xp").SetValueAsync(_xp);

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
    }

    private IEnumerator UpdateVersion(int _version)
    {
        //Set the currently logged in user version
        var DBTask = DBreference.Child("users").Child(User.UserId).Child("version").SetValueAsync(_version);

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
    }

    private IEnumerator UpdateCategory(int _category)
    {
        //Set the currently logged in user category
        var DBTask = DBreference.Child("users").Child(User.UserId).Child("category").SetValueAsync(_category);

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
    }


    /// <summary>
    /// Loads users/&lt;uid&gt; into the xp, kills, deaths and pay fields and into xpcount, which
    /// sets the counter for the next Storage file name.
    /// </summary>
    private IEnumerator LoadUserData()
    {
        //Get the currently logged in user data
        var DBTask = DBreference.Child("users").Child(User.UserId).GetValueAsync();

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
        else if (DBTask.Result.Value == null)
        {
            //No xp exists yet
            xpField.text = "0";
            killsField.text = "0";
            deathsField.text = "0";
        }
        else
        {
            //Xp found
            DataSnapshot snapshot = DBTask.Result;

            // The xp child must exist and hold an integer. The null fallbacks below only protect
            // pay and category.
            xpcount = int.Parse(snapshot.Child("xp").Value.ToString());
            xpTXT.text = xpcount.ToString();

            Debug.Log("xpcount = " + xpcount.ToString());

            xpField.text = (snapshot.Child("xp").Value ?? 0).ToString();
            killsField.text = (snapshot.Child("pay").Value ?? 0).ToString();
            // userPay here is the daily limit that SaveOneButton compares with todayCount.
            userPay.text = (snapshot.Child("pay").Value ?? 0).ToString();
            deathsField.text = (snapshot.Child("category").Value ?? 0).ToString();
        }
    }

    /// <summary>
    /// Rebuilds the scoreboard from every user under "users", sorted by category and shown from
    /// highest to lowest, then opens the scoreboard screen.
    /// </summary>
    private IEnumerator LoadScoreboardData()
    {
        //Get all the users data ordered by category
        var DBTask = DBreference.Child("users").OrderByChild("category").GetValueAsync();

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
        else
        {
            //Data has been retrieved
            DataSnapshot snapshot = DBTask.Result;

            //Destroy any existing scoreboard elements
            foreach (Transform child in scoreboardContent.transform)
            {
                // Destroy takes effect at the end of the frame, so the old rows are still present
                // while the new ones are added.
                Destroy(child.gameObject);
            }

            // The query returns children in ascending category order, and Reverse flips it, so
            // users with categories 0, 2 and 5 are listed as 5, 2, 0.
            foreach (DataSnapshot childSnapshot in snapshot.Children.Reverse<DataSnapshot>())
            {
                string username = childSnapshot.Child("username").Value.ToString();
                // A missing pay counts as 0, but username, category and xp must exist on every
                // user, or the loop throws.
                int pay = int.Parse((childSnapshot.Child("pay").Value ?? 0).ToString());
                int category = int.Parse(childSnapshot.Child("category").Value.ToString());
                int xp = int.Parse(childSnapshot.Child("xp").Value.ToString());

                GameObject scoreboardElement = Instantiate(scoreElement, scoreboardContent);
                scoreboardElement.GetComponent<ScoreElement>().NewScoreElement(username, pay,category, xp);
            }

            //Go to scoareboard screen
            UIManager.instance.ScoreboardScreen();
        }
    }



    /// <summary>
    /// Holds the XmlUploadScript that receives the XML document and file name on each save.
    /// </summary>
    [SerializeField] GameObject mySavingData;

    /// <summary>
    /// Replaces the node itemlist/&lt;url&gt; with the JSON of an Item that links the file name to
    /// its cell and seq.
    /// </summary>
    private IEnumerator writeSeq(int wx, int wy, int wz, string url,int seq)
    {
        var DBTask = DBreference.Child("itemlist").Child(url).SetRawJsonValueAsync(JsonUtility.ToJson(new Item(wx, wy, wz,  url, seq)));

        yield return new WaitUntil(predicate: () => DBTask.IsCompleted);

        if (DBTask.Exception != null)
        {
            Debug.LogWarning(message: $"Failed to register task with {DBTask.Exception}");
        }
    }





    /// <summary>
    /// Shape of a cell record under datas/&lt;wx&gt;/&lt;wz&gt;. JsonUtility writes its public
    /// fields as the JSON keys that OnlyRead and read read back, so renaming a field changes the
    /// stored keys.
    /// </summary>
    public class UserTest
    {
        public int wx;
        public int wy;
        public int wz;
        public string itemname;
        public string email;
        public string uid;
        public string username;
        public string url;
        public int pay;
        public int category;

        /// <summary>
        /// Used by Start to create an empty presentData before any cell is read.
        /// </summary>
        public UserTest()
        {

        }

        public UserTest(int wx, int wy, int wz,string itemname, string email,string uid,string username, string url,int pay, int category)
        {
            this.wx = wx;
            this.wy = wy;
            this.wz = wz;
            this.itemname = itemname;
            this.email = email;
            this.uid = uid;
            this.username = username;
            this.url = url;
            this.pay = pay;
            this.category = category;
        }
    }

    /// <summary>
    /// Shape of an itemlist entry written by writeSeq, pointing from a file name back to its cell.
    /// </summary>
    public class Item
    {
        public int wx;
        public int wy;
        public int wz;
        public string url;
        public int seq;


        public Item() { }


        public Item(int wx, int wy, int wz,string url,int seq)
        {
            
            this.wx = wx;
            this.wy = wy;
            this.wz = wz;
            this.url = url;
            this.seq = seq;
        }
    }
}
