// The scene: builds in code what the Unity scene file would hold (objects, components, the wiring of serialized fields)
// and the prefabs. Objects are named after the field that holds them and buttons after the method they call.
using System;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Shared by the save-folder buttons and the load list's folders, so both panels name the same
    /// folder.
    /// </summary>
    public const string SampleFolder = "Sample";

    /// <summary>
    /// SetParent with false keeps the new object's local transform as it is relative to the parent.
    /// A null parent leaves it at the root.
    /// </summary>
    static GameObject New(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Panel(string name, Transform parent, bool active = true)
    {
        var go = New(name, parent);
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        var label = New(name, parent, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static TMP_Text TmpLabel(string name, Transform parent, string text = "")
    {
        var label = New(name, parent, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The caption defaults to the object name, so Commands.Find matches a button by either. A null
    /// action leaves onClick empty for the caller to wire once the button exists.
    /// </summary>
    static Button Btn(string name, Transform parent, UnityAction action, string label = null)
    {
        var button = New(name, parent, typeof(Button)).GetComponent<Button>();
        if (action != null) button.onClick.AddListener(action);
        Label("Text", button.transform, label ?? name);
        return button;
    }

    /// <summary>
    /// Min and max are set before value so the value is not clamped to the default range. For
    /// example, modelScaleSlider keeps -50..50 and starts at 50.
    /// </summary>
    static Slider NewSlider(string name, Transform parent, float min, float max, float value)
    {
        var slider = New(name, parent, typeof(Slider)).GetComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.value = value;
        return slider;
    }

    static T Widget<T>(string name, Transform parent) where T : Component => New(name, parent, typeof(T)).GetComponent<T>();

    /// <summary>Wires a private [SerializeField] field, as the scene file does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);

    /// <summary>
    /// The material name is the colour's hex text, which Show prints as material=.
    /// </summary>
    static Material Mat(string hex, Color color) => new(Shader.Find("Standard")) { name = hex, color = color };

    public static void Build()
    {
        Engine.Reset();
        // DataBaseManager wakes first: CaptureUploadScript's field initializer reads its instance.
        New("DataBaseManager", null, typeof(DataBaseManager));
        Engine.BeginScene();

        // The prefabs are built and registered before the scene objects, because fields wired
        // below hold them.
        var white = Mat("FFFFFF", Color.white);
        var block = BlockPrefab(white);
        var probe = ProbePrefab(white);
        var folderButton = ListPrefabs();
        var madeGuide = MadeGuidePrefab();

        // The game controller and the board.
        var gc = New("GameController", null, typeof(Save), typeof(Load), typeof(StepMadeGuide), typeof(Grid), typeof(CameraRotate),
            typeof(BlockRotaeButton), typeof(BlockMove), typeof(BlockSort), typeof(WheelCtrl));
        gc.tag = "GameController";
        var blocks = New("Blocks", null);
        // The three blocks sit at y=1, the layer centre CustomGrid snaps to with gridSize 2:
        // round((1-1)/2)*2+1 = 1. Their x and z are multiples of 2, which puts them in
        // neighbouring cells.
        foreach (var p in new[] { new Vector3(0, 1, 0), new Vector3(2, 1, 0), new Vector3(0, 1, 2) })
            UnityEngine.Object.Instantiate(block, p, Quaternion.identity, blocks.transform);
        // The 400×1×400 collider centred 0.5 below the origin has its top at y=0. A size-2 block
        // body at y=1 rests on it.
        var floor = New("Floor", null, typeof(BoxCollider));
        floor.layer = 9;
        floor.GetComponent<BoxCollider>().size = new Vector3(400, 1, 400);
        floor.GetComponent<BoxCollider>().center = new Vector3(0, -0.5f, 0);
        var modelParent = New("ModelParent", null);
        New("AudioManager", null, typeof(AudioSource)).tag = "AudioManager";
        New("GameObjectFolder", null).tag = "GameObjectFolder";
        New("PermissionManager", null, typeof(PermissionManager));

        // The camera: pivot (CameraRotate) → orbit rig (CameraRotateAlt) → pitch → Main Camera (Zoom).
        var pivot = New("CameraPivot", null);
        var target = New("CameraTarget", null);
        var rig = New("CameraRig", pivot.transform, typeof(CameraRotateAlt));
        rig.GetComponent<CameraRotateAlt>().target = target.transform;
        var pitch = New("CameraPitch", rig.transform);
        pitch.transform.localEulerAngles = new Vector3(30, 0, 0);
        var cam = New("Main Camera", pitch.transform, typeof(Camera), typeof(Zoom));
        cam.tag = "MainCamera";
        // The camera sits 30 units behind the 30° pitch, so CameraRotate's turns of the pivot
        // swing it around the pivot's origin.
        cam.transform.localPosition = new Vector3(0, 0, -30);
        gc.GetComponent<CameraRotate>().cameraPivot = pivot.transform;

        var canvas = New("Canvas", null).transform;
        var save = gc.GetComponent<Save>();
        save.blocks_parent = blocks.transform;
        // The popup starts hidden. ClosePopup only hides it again.
        save.popupPanel = Panel("PopupPanel", canvas, false);
        save.popupText = Label("popupText", save.popupPanel.transform, "");
        Btn("ClosePopup", save.popupPanel.transform, () => save.popupPanel.SetActive(false));
        save.findUI = Panel("findUI", canvas);

        // The side menu and its panels.
        var menu = Widget<MenuManagement>("Menu", canvas);
        menu.fileSide = Panel("FileSide", canvas);
        menu.loadSide = Panel("LoadSide", canvas);
        menu.modelSide = Panel("ModelSide", canvas);
        menu.blockSide = Panel("BlockSide", canvas);
        menu.searchSide = Panel("SearchSide", canvas);
        // The menu buttons are made without an action because each listener must pass its own
        // button, which exists only after Btn. The foreach variable is fresh on each pass, so each
        // lambda keeps its own button.
        foreach (var name in new[] { "Btn_FileMenu", "Btn_LoadMenu", "Btn_ModelMenu", "Btn_BlockMenu", "Btn_SearchMenu" })
        {
            var button = Btn(name, canvas, null);
            button.onClick.AddListener(() => menu.ButtonAction(button.gameObject));
        }

        // Save panel: the folder buttons and the file-name field.
        save.inputNameTxt = Label("inputNameTxt", menu.fileSide.transform, "NewBlocks");
        // Both save-folder buttons share one object name, but their captions differ. That lets
        // "click LOCAL FOLDER" or "click Sample" reach a specific one through Find's label search.
        // Each listener calls the SaveFolderListBtn added to that same button.
        foreach (var folder in new[] { "LOCAL FOLDER", SampleFolder })
        {
            var button = Btn("SaveFolderListBtnClick_Save", menu.fileSide.transform, null, folder);
            button.onClick.AddListener(button.gameObject.AddComponent<SaveFolderListBtn>().SaveFolderListBtnClick_Save);
        }

        // Load panel: the list, its X button, the step and step-made switches, and the yes/no prompt.
        var load = gc.GetComponent<Load>();
        load.blocks_parent = blocks.transform;
        load.listPanel = Panel("ListPanel", menu.loadSide.transform);
        load.listContent = New("ListContent", load.listPanel.transform).transform;
        load.folderButtonPrefab = folderButton;
        load.folders = new[] { "LOCAL FOLDER", SampleFolder };
        // XClick runs once here, after listPanel, listContent, the folder prefab and the folders
        // are set. The same method is also wired to the X button.
        load.XClick();
        Btn("XClick", load.listPanel.transform, load.XClick);
        var stepMade = gc.GetComponent<StepMadeGuide>();
        stepMade.madeGuidePrefab = madeGuide;
        // Both toggles forward their value through onValueChanged, so "click isStep" or "set
        // isStep on" sets load.isStep.
        Widget<Toggle>("isStep", menu.loadSide.transform).onValueChanged.AddListener(v => load.isStep = v);
        Widget<Toggle>("isStepMade", menu.loadSide.transform).onValueChanged.AddListener(v => stepMade.isStepMade = v);
        var yesNo = New("SaveYesNo", gc.transform, typeof(SaveYesNo));
        yesNo.GetComponent<SaveYesNo>().blocks_parent = blocks.transform;
        Btn("SaveYesClick", yesNo.transform, yesNo.GetComponent<SaveYesNo>().SaveYesClick);
        Btn("SaveNoClick", yesNo.transform, yesNo.GetComponent<SaveYesNo>().SaveNoClick);
        // The prompt is hidden after its buttons are made. GameObject.Find and the button search
        // see only active objects, so its buttons cannot be clicked by name until it is shown.
        yesNo.SetActive(false);
        load.yesOrNo = yesNo;

        // Block panel: move, camera turns, block turns, grid, sort, camera reset and the detail counter.
        var side = menu.blockSide.transform;
        Btn("PlusClick", side, gc.GetComponent<BlockMove>().PlusClick);
        Btn("MinusClick", side, gc.GetComponent<BlockMove>().MinusClick);
        Btn("LeftClick", side, gc.GetComponent<CameraRotate>().LeftClick);
        Btn("RightClick", side, gc.GetComponent<CameraRotate>().RightClick);
        Btn("UpClick", side, gc.GetComponent<CameraRotate>().UpClick);
        Btn("RotateX", side, gc.GetComponent<BlockRotaeButton>().RotateX);
        Btn("RotateY", side, gc.GetComponent<BlockRotaeButton>().RotateY);
        Btn("RotateZ", side, gc.GetComponent<BlockRotaeButton>().RotateZ);
        Btn("CtrlClick", side, gc.GetComponent<BlockRotaeButton>().CtrlClick);
        Btn("GridOnOff", side, gc.GetComponent<Grid>().GridOnOff);
        Btn("CameraReset", side, rig.GetComponent<CameraRotateAlt>().CameraReset);
        var sort = gc.GetComponent<BlockSort>();
        sort.blocks = blocks;
        // The sort centre starts inactive at (0,1,0), the position of the first block.
        sort.center = New("center", null);
        sort.center.transform.position = new Vector3(0, 1, 0);
        sort.center.SetActive(false);
        // Made without Btn so its caption is the TextMeshPro label sortBtnTxt, which Find's
        // TMP_Text label match also covers.
        sort.sortBtn = New("Sort", side, typeof(Button));
        sort.sortBtn.GetComponent<Button>().onClick.AddListener(sort.Sort);
        sort.sortBtnTxt = TmpLabel("sortBtnTxt", sort.sortBtn.transform, "Sort");
        var detail = Widget<DetailCounter>("DetailCounter", canvas);
        detail.blocksParent = blocks;
        detail.totalBlocks = Label("totalBlocks", detail.transform, "");
        detail.content = New("content", detail.transform, typeof(RectTransform)).transform;
        detail.detailCounterItemPrefab = DetailRowPrefab();
        Btn("DetailCounterClose", detail.transform, () => detail.gameObject.SetActive(false));
        // The counter is hidden only after its fields and close button are set. DetailCounterOpen
        // on the block panel shows it again.
        detail.gameObject.SetActive(false);
        Btn("DetailCounterOpen", side, () => detail.gameObject.SetActive(true));
        Btn("ClickPlus", canvas, cam.GetComponent<Zoom>().ClickPlus);
        Btn("ClickMinus", canvas, cam.GetComponent<Zoom>().ClickMinus);

        // Switches and panels always on screen.
        New("ToggleSwitch", canvas, typeof(Slider), typeof(ToggleSwitch));
        New("ColorToggleSwitch", canvas, typeof(Slider), typeof(ColorToggleSwitch));
        var designer = Widget<DesignerRegister>("DesignerRegister", canvas);
        Btn("OnRegisterButtonClick", designer.transform, designer.OnRegisterButtonClick);
        Btn("OnCloseButtonClick", designer.transform, designer.OnCloseButtonClick);
        Btn("DesignerRegisterOpen", canvas, () => designer.gameObject.SetActive(true));

        // Model import, scan and the test bar.
        New("BRALEVIATest", null, typeof(BRALEVIATest));
        // Imported models go under ModelParent, not under Blocks where the saved blocks sit.
        var mim = Widget<ModelImportManager>("ModelImportManager", null);
        mim.blocks = modelParent.transform;
        mim.modelLoadingPanel = Panel("modelLoadingPanel", canvas);
        mim.modelLoadingText = Label("modelLoadingText", mim.modelLoadingPanel.transform, "");
        mim.modelLoadingSlider = NewSlider("modelLoadingSlider", mim.modelLoadingPanel.transform, 0, 1, 0);
        mim.modelScalePanel = Panel("modelScalePanel", canvas);
        mim.modelScaleToggle = Widget<Toggle>("modelScaleToggle", mim.modelScalePanel.transform);
        // The scale slider spans -50..50 and starts at its maximum.
        mim.modelScaleSlider = NewSlider("modelScaleSlider", mim.modelScalePanel.transform, -50, 50, 50);
        mim.modelScaleInput = Widget<InputField>("modelScaleInput", mim.modelScalePanel.transform);
        mim.modelScaleButton = Btn("modelScaleButton", mim.modelScalePanel.transform, null);
        Btn("medelScaleOnOff", menu.modelSide.transform, mim.medelScaleOnOff);
        Btn("DelModel", menu.modelSide.transform, mim.DelModel);

        var scanner = Widget<GridCellScanner>("GridCellScanner", null);
        scanner.gridCellPrefab = probe;
        // The scan and colour panels start hidden, so their controls are not reachable by name
        // until shown.
        scanner.scanPanel = Panel("scanPanel", canvas, false);
        scanner.scanText = Label("scanText", scanner.scanPanel.transform, "");
        scanner.colorPanel = Panel("colorPanel", canvas, false);
        var colors = scanner.colorPanel.transform;
        scanner.blocksCountText = Label("blocksCountText", colors, "");
        // Each colour slider spans 0..500 and starts at the midpoint, 250.
        scanner.rSlider = NewSlider("rSlider", colors, 0, 500, 250);
        scanner.gSlider = NewSlider("gSlider", colors, 0, 500, 250);
        scanner.bSlider = NewSlider("bSlider", colors, 0, 500, 250);
        scanner.rText = Label("rText", colors, "");
        scanner.gText = Label("gText", colors, "");
        scanner.bText = Label("bText", colors, "");
        Btn("OnSaveClick", colors, scanner.OnSaveClick);
        // Seven materials, each named by its hex text. The grey's name matches its channels: 0x80
        // is 128 of 255.
        scanner.colorMaterials = new[]
        {
            Mat("FF0000", Color.red), Mat("00FF00", Color.green), Mat("0000FF", Color.blue), Mat("FFFF00", new Color(1, 1, 0)),
            Mat("FFFFFF", Color.white), Mat("000000", Color.black), Mat("808080", new Color(128 / 255f, 128 / 255f, 128 / 255f)),
        };

        // The web backend, the world and the links.
        var saving = New("MySavingData", null, typeof(XmlUploadScript), typeof(CaptureUploadScript));
        saving.GetComponent<XmlUploadScript>().hanloadxml = New("hanloadxml", null);
        saving.GetComponent<XmlUploadScript>().side2 = New("side2", null);
        // Captures use a camera of their own, separate from Main Camera.
        saving.GetComponent<CaptureUploadScript>()._camera = Widget<Camera>("CaptureCamera", null);
        New("SaveDataManager_API", null, typeof(SaveDataManager_API));
        var search = menu.searchSide.transform;
        var buy = Widget<buyInfoScript>("BuyInfo", search);
        buy.itemUrlTXT = Label("itemUrlTXT", search, "");
        buy.buyUrl2 = Label("buyUrl2", search, "");
        buy.buyUrlBtn = Btn("buyUrlBtn", search, buy.GoBuy).gameObject;
        buy.preUrlBtn = Btn("preUrlBtn", search, buy.GoPre).gameObject;
        // The buy and preview buttons start hidden. GoBuy2, GoMain and funcGet stay visible.
        buy.buyUrlBtn.SetActive(false);
        buy.preUrlBtn.SetActive(false);
        Btn("GoBuy2", search, buy.GoBuy2);
        Btn("GoMain", search, buy.GoMain);
        Btn("funcGet", search, buy.funcGet);
        var openUrl = Widget<OpenUrl>("OpenUrl", null);
        // webViewObject is not assigned directly like the public fields, so it is set by name
        // through Set. The host panel starts hidden.
        Set(openUrl, "webViewObject", Panel("WebViewHost", canvas, false));
        Btn("onUrlOpen", search, openUrl.onUrlOpen);
        Btn("onMapOpen", search, openUrl.onMapOpen);
        Btn("onSearchUrlOpen", search, openUrl.onSearchUrlOpen);
        Btn("onUrlOpenWebView", search, openUrl.onUrlOpenWebView);

        New("WorldDataManager", null, typeof(WorldDataManager));
        New("MinimapManager", null, typeof(MinimapManager));
        New("getCountScript", null, typeof(getCountScript));
        // The save component and the uploader object are passed in so the login side can share the
        // save-name label and hold the uploader.
        BuildFirebase(canvas, save, saving);
        Engine.EndScene();
    }

    static void BuildFirebase(Transform canvas, Save save, GameObject saving)
    {
        var fbCanvas = New("FirebaseCanvas", canvas, typeof(uniLogin)).transform;
        var fm = Widget<FirebaseManager>("FirebaseManager", null);
        fm.firebaseCanvas = fbCanvas.gameObject;
        // IOcontrol gets these same two Text objects, so a value one component writes is what the
        // other reads. Both start at "0".
        fm.TWX = Label("TWX", fbCanvas, "0");
        fm.TWZ = Label("TWZ", fbCanvas, "0");
        // The login side and Save share one name label.
        fm.inputNameTxt = save.inputNameTxt;
        var io = Widget<IOcontrol>("IOcontrol", null);
        io.TWX = fm.TWX;
        io.TWZ = fm.TWZ;

        // The login and register fields live on one hidden panel. They can be typed into only
        // after it is shown.
        var login = Panel("LoginUI", fbCanvas, false).transform;
        fm.emailLoginField = Widget<TMP_InputField>("emailLoginField", login);
        fm.passwordLoginField = Widget<TMP_InputField>("passwordLoginField", login);
        fm.warningLoginText = TmpLabel("warningLoginText", login);
        fm.confirmLoginText = TmpLabel("confirmLoginText", login);
        Btn("LoginButton", login, fm.LoginButton);
        fm.usernameRegisterField = Widget<TMP_InputField>("usernameRegisterField", login);
        fm.emailRegisterField = Widget<TMP_InputField>("emailRegisterField", login);
        fm.passwordRegisterField = Widget<TMP_InputField>("passwordRegisterField", login);
        fm.passwordRegisterVerifyField = Widget<TMP_InputField>("passwordRegisterVerifyField", login);
        fm.warningRegisterText = TmpLabel("warningRegisterText", login);
        fm.checkmark = Widget<Toggle>("checkmark", login);
        Btn("RegisterButton", login, fm.RegisterButton);

        // The user-data panel starts active.
        fm.userDataUI = Panel("userDataUI", fbCanvas);
        var data = fm.userDataUI.transform;
        fm.usernameField = Widget<TMP_InputField>("usernameField", data);
        fm.usernameTXT = Label("usernameTXT", data, "");
        fm.urlField = Widget<TMP_InputField>("urlField", data);
        fm.xpField = Widget<TMP_InputField>("xpField", data);
        fm.xpTXT = Label("xpTXT", data, "");
        fm.killsField = Widget<TMP_InputField>("killsField", data);
        fm.deathsField = Widget<TMP_InputField>("deathsField", data);
        fm.payField = Widget<TMP_InputField>("payField", data);
        fm.categoryField = Widget<TMP_InputField>("categoryField", data);
        fm.payDrop = Widget<Dropdown>("payDrop", data);
        fm.categoryDrop = Widget<Dropdown>("categoryDrop", data);

        // ScoreElement is built as a root object, registered under "ScoreElement", and also held
        // in fm.scoreElement.
        var score = New("ScoreElement", null, typeof(ScoreElement));
        var element = score.GetComponent<ScoreElement>();
        element.usernameText = TmpLabel("usernameText", score.transform);
        element.killsText = TmpLabel("killsText", score.transform);
        element.deathsText = TmpLabel("deathsText", score.transform);
        element.xpText = TmpLabel("xpText", score.transform);
        Resources.Register("ScoreElement", score);
        fm.scoreElement = score;
        var scoreboard = Panel("ScoreboardUI", fbCanvas, false);
        fm.scoreboardContent = New("scoreboardContent", scoreboard.transform).transform;
        Btn("CloseScoreboard", scoreboard.transform, () => scoreboard.SetActive(false));

        var emailUI = Panel("LogedinEmailUI", fbCanvas, false);
        fm.logedEmail = Label("logedEmail", emailUI.transform, "");
        // These buttons are not assigned directly like the public fields, so they are wired by
        // name through Set. The sign-out button lives in the hidden LogedinEmailUI, while the
        // first-login button stays visible.
        Set(fm, "signOutBtn", Btn("SignOutButton", emailUI.transform, fm.SignOutButton).gameObject);
        fm.helpTXT = Label("helpTXT", fbCanvas, "");
        fm.otherblocks_parent = New("OtherBlocks", null).transform;
        fm.userPay = Label("userPay", fbCanvas, "0");
        fm.todayCount = Label("todayCount", fbCanvas, "0");
        Set(fm, "loginBtn", Btn("FirstLoginButton", fbCanvas, fm.FirstLoginButton).gameObject);
        // The modify button starts hidden and is wired by name.
        var modify = Btn("modify", fbCanvas, fm.modify).gameObject;
        modify.SetActive(false);
        Set(fm, "ModifyBtn", modify);
        Set(fm, "mySavingData", saving);
        Btn("ScoreboardButton", fbCanvas, fm.ScoreboardButton);
        Btn("UpdateStatus", fbCanvas, fm.UpdateStatus);
        Btn("UpdateRead", fbCanvas, fm.UpdateRead);
        Btn("FindEmpty", fbCanvas, fm.FindEmpty);
        Btn("FindEmptyToEast", fbCanvas, fm.FindEmptyToEast);
        Btn("SaveDataButton", fbCanvas, fm.SaveDataButton);
        Btn("SetisSave", fbCanvas, fm.SetisSave);

        // UIManager gets the same three panel objects that are built above.
        var ui = Widget<UIManager>("UIManager", null);
        ui.loginUI = login.gameObject;
        ui.logedinEmailUI = emailUI;
        ui.scoreboardUI = scoreboard;
    }

    // ---- Prefabs ----

    /// <summary>Block/Cube: root → body (layer 8: collider, Drag, CustomGrid) → model mesh and the guide-line set.</summary>
    static GameObject BlockPrefab(Material white)
    {
        // CustomGrid on the body snaps transform.parent, which is this root. A snap therefore
        // moves the whole block, guides included.
        var root = New("Cube", null);
        var body = New("Body", root.transform, typeof(BoxCollider), typeof(Drag), typeof(CustomGrid));
        body.layer = 8;
        // The 2-unit collider matches the 2-unit cube mesh and the grid size of 2.
        body.GetComponent<BoxCollider>().size = Vector3.one * 2;
        var model = New("Model", body.transform, typeof(MeshFilter), typeof(MeshRenderer));
        model.GetComponent<MeshFilter>().sharedMesh = Mesh.Cube(2);
        model.GetComponent<MeshRenderer>().sharedMaterial = white;
        var guides = New("GuideLineSet", body.transform, typeof(GuideLineParent));
        guides.GetComponent<GuideLineParent>().model = model.transform;
        // Six guide cubes, one per face direction, each with a Line and a Plane child.
        foreach (var dir in new[] { "Up", "Down", "Right", "Left", "Front", "Back" })
        {
            var cube = New($"GuideCube({dir})", guides.transform, typeof(GuideLine));
            New("Line", cube.transform);
            New("Plane", cube.transform);
        }
        // Build instantiates this registered prefab for each of the three starting blocks.
        Resources.Register("Block/Cube", root);
        return root;
    }

    /// <summary>The scan probe: a block of scale 2 with GridCell, whose body is a trigger.</summary>
    static GameObject ProbePrefab(Material white)
    {
        // Root scale 2 makes the 1-unit mesh and the body's collider 2 units wide, the size of a
        // block. The trigger collider does not push blocks. CustomGrid again snaps this root.
        var root = New("Cube", null, typeof(GridCell));
        root.transform.localScale = Vector3.one * 2;
        var body = New("Body", root.transform, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(Drag), typeof(CustomGrid));
        body.layer = 8;
        body.GetComponent<BoxCollider>().isTrigger = true;
        body.GetComponent<MeshFilter>().sharedMesh = Mesh.Cube(1);
        body.GetComponent<MeshRenderer>().sharedMaterial = white;
        Resources.Register("GridCell", root);
        return root;
    }

    /// <summary>SaveListButton, Block/nameObject and the folder button of the load list (returned).</summary>
    static GameObject ListPrefabs()
    {
        // Each list button's listener is a method of the SaveListBtn or SaveFolderListBtn
        // component on that same button.
        var entry = New("SaveListButton", null, typeof(Button), typeof(SaveListBtn));
        entry.GetComponent<Button>().onClick.AddListener(entry.GetComponent<SaveListBtn>().SaveListBtnClick);
        Label("Text", entry.transform, "");
        Resources.Register("SaveListButton", entry);

        var folder = New("FolderButton", null, typeof(Button), typeof(SaveFolderListBtn));
        folder.GetComponent<Button>().onClick.AddListener(folder.GetComponent<SaveFolderListBtn>().SaveFolderListBtnClick_Load);
        Label("Text", folder.transform, "");
        Resources.Register("FolderButton", folder);

        // Registered as "Block/nameObject", a TextMeshPro text object with no parent.
        Resources.Register("Block/nameObject", New("nameObject", null, typeof(TextMeshPro)));
        return folder;
    }

    /// <summary>MadeGuide: root (tag MadeGuide) → shape → MadeGuideParent → two touch points (trigger, kinematic body).</summary>
    static GameObject MadeGuidePrefab()
    {
        var root = New("MadeGuide", null);
        root.tag = "MadeGuide";
        var shape = New("GuideShape", root.transform);
        var points = New("Points", shape.transform, typeof(MadeGuideParent));
        for (int i = 0; i < 2; i++)
        {
            // The two points are 1.6 apart on x (at ±0.8). Their 0.3 trigger boxes carry kinematic
            // rigidbodies, so Unity reports their trigger contacts while physics never moves them.
            var point = New("Point" + i, points.transform, typeof(BoxCollider), typeof(Rigidbody), typeof(MadeGuideChild));
            point.GetComponent<BoxCollider>().isTrigger = true;
            point.GetComponent<BoxCollider>().size = Vector3.one * 0.3f;
            point.GetComponent<Rigidbody>().isKinematic = true;
            point.transform.localPosition = new Vector3(i == 0 ? -0.8f : 0.8f, 0, 0);
        }
        Resources.Register("MadeGuide", root);
        return root;
    }

    /// <summary>A detail-counter row: background Image, three Texts and the colour Image.</summary>
    static GameObject DetailRowPrefab()
    {
        // A row holds three empty Texts (BlockName, ColorHex, Count) and then the colour Image, on
        // a RectTransform root with a background Image.
        var row = New("DetailRow", null, typeof(RectTransform), typeof(Image));
        Label("BlockName", row.transform, "");
        Label("ColorHex", row.transform, "");
        Label("Count", row.transform, "");
        New("ColorImage", row.transform, typeof(Image));
        Resources.Register("DetailRow", row);
        return row;
    }
}
