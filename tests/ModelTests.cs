/*
 * Checks the 3D model workflow: importing through the file browser, scaling, scanning the model
 * into coloured blocks, recolouring them, saving the scan as XML and exporting blocks as FBX.
 * WriteBox builds the fixture model on disk. Import clicks through the loader and waits for the
 * model. Scan imports, sets the grid size and waits for the colour panel, so most tests start from
 * the same scanned box. Scanned finds the resulting blocks by their OverlapBlock component.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ModelTests
{
    /// <summary>A 6×6×6 box on the floor whose texture is red on its -X half and blue on its +X half.</summary>
    static string WriteBox()
    {
        var dir = Game.Temp();
        var tex = new Texture2D(4, 4);
        // Columns 0 and 1 are red and columns 2 and 3 blue, so u 0.1 samples red and u 0.9 samples
        // blue.
        for (int x = 0; x < 4; x++) for (int y = 0; y < 4; y++) tex.SetPixel(x, y, x < 2 ? Color.red : Color.blue);
        File.WriteAllBytes(Path.Combine(dir, "tex.png"), tex.EncodeToPNG());
        File.WriteAllText(Path.Combine(dir, "box.mtl"), "newmtl skin\nKd 1 1 1\nmap_Kd tex.png\n");
        var obj = "mtllib box.mtl\no Box\nvt 0.1 0.5\nvt 0.9 0.5\nusemtl skin\n";
        // x is the outer loop and z the inner one. So v1 is (-3,0,-3), v2 (-3,0,3), v3 (-3,6,-3),
        // v4 (-3,6,3), and v5 to v8 repeat these with x 3.
        foreach (var x in new[] { -3, 3 }) foreach (var y in new[] { 0, 6 }) foreach (var z in new[] { -3, 3 }) obj += $"v {x} {y} {z}\n";
        // Corners 1 to 4 on -X take vt 1 and corners 5 to 8 on +X take vt 2. The -X face is all
        // red, the +X face all blue, and the other four faces run from red to blue across x.
        foreach (var f in new[] { "1/1 3/1 4/1 2/1", "5/2 6/2 8/2 7/2", "1/1 2/1 6/2 5/2", "3/1 7/2 8/2 4/1", "1/1 5/2 7/2 3/1", "2/1 4/1 8/2 6/2" }) obj += "f " + f + "\n";
        File.WriteAllText(Path.Combine(dir, "box.obj"), obj);
        return Path.Combine(dir, "box.obj");
    }

    static GameObject Import(Game game, string path)
    {
        game.Run("click 3D 모델 불러오기", "file " + path);
        // Waits for both the hidden loading panel and a model, because the panel also hides after
        // a failed load.
        game.Until(() => !Game.Obj("modelLoadingPanel").activeSelf && Object.FindObjectOfType<ModelImportManager>().currentModel != null);
        return Object.FindObjectOfType<ModelImportManager>().currentModel;
    }

    static void Scan(Game game)
    {
        Import(game, WriteBox());
        // Grid size 6 is set after import and before the scan starts.
        Object.FindObjectOfType<GridCellScanner>().gridInt = 6;
        game.Run("click 스캔 후 XML로 저장");
        game.Until(() => Game.Obj("colorPanel").activeSelf);
        game.Frames(2);
    }

    static OverlapBlock[] Scanned => Object.FindObjectsOfType<OverlapBlock>();

    [Fact]
    public void ImportLoadsTheTexturedObjAndAnUnreadableFileHidesThePanels()
    {
        using var game = new Game();
        game.Run("click 3D 모델 불러오기");
        // The browser offers exactly these six extensions.
        Assert.Equal(new[] { "fbx", "obj", "gltf", "stl", "ply", "3mf" }, SimpleFileBrowser.FileBrowser.Filters[0].extensions);
        game.Run("cancel");
        Assert.Contains("3D 모델 불러오기 취소", game.Output);
        var model = Import(game, WriteBox());
        Assert.Equal("box.obj 모델 로딩 중...\n100.00%", Game.Get<UnityEngine.UI.Text>("modelLoadingText").text);
        Assert.True(Game.Obj("modelScalePanel").activeSelf);
        Assert.Equal("ModelParent", model.transform.parent.name);
        var renderer = model.GetComponentInChildren<MeshRenderer>();
        // Pixel (3, 0) lies in the blue half, so the material kept the PNG named in the MTL file.
        Assert.Equal(Color.blue, ((Texture2D)renderer.sharedMaterial.mainTexture).GetPixel(3, 0));
        Assert.NotNull(renderer.GetComponent<OverlapObject>());

        var bad = Path.Combine(Game.Temp(), "model.fbx");
        File.WriteAllText(bad, "not a model");
        game.Run("click 3D 모델 불러오기", "file " + bad);
        // A file that fails to load leaves both the loading and scale panels hidden.
        Assert.True(game.Until(() => !Game.Obj("modelScalePanel").activeSelf && !Game.Obj("modelLoadingPanel").activeSelf));
    }

    [Fact]
    public void ScaleFollowsTheSliderAndTheInputFineAndCoarse()
    {
        using var game = new Game();
        var model = Import(game, WriteBox()).transform;
        // Fine mode, traced through these steps: slider -25 gives scale 0.5, slider 3 gives 3,
        // input 0.25 sets the slider to -37.5, and input 100 gives 100.
        game.Run("set modelScaleSlider -25");
        Assert.Equal(0.5f, model.localScale.x);
        Assert.Equal("0.5", Game.Get<UnityEngine.UI.InputField>("modelScaleInput").text);
        game.Run("type modelScaleInput 3", "set modelScaleSlider 3");
        Assert.Equal(3, model.localScale.x);
        game.Run("type modelScaleInput 0.25");
        Assert.Equal(0.25f, model.localScale.x);
        Assert.Equal(-37.5f, Game.Get<UnityEngine.UI.Slider>("modelScaleSlider").value);
        game.Run("type modelScaleInput 100");
        Assert.Equal(100, model.localScale.x);
        // After modelScaleToggle, slider -2000 gives 500 and input 1000 sets the slider to -1500.
        game.Run("click modelScaleToggle", "set modelScaleSlider -2000");
        Assert.Equal(500, model.localScale.x);
        game.Run("type modelScaleInput 1000");
        Assert.Equal(-1500, Game.Get<UnityEngine.UI.Slider>("modelScaleSlider").value);
        Assert.Equal(1000, model.localScale.x);
        // modelScaleButton closes the panel and medelScaleOnOff reopens it. DelModel destroys the
        // model, which Unity's bool conversion then reports as false.
        game.Run("click modelScaleButton");
        Assert.False(Game.Obj("modelScalePanel").activeSelf);
        game.Run("click Btn_ModelMenu", "click medelScaleOnOff");
        Assert.True(Game.Obj("modelScalePanel").activeSelf);
        game.Run("click DelModel");
        Assert.False(model);
    }

    [Fact]
    public void ScanLeavesBlocksColouredFromTheTextureWhereProbesMeetTheSurface()
    {
        using var game = new Game();
        Scan(game);
        Assert.Equal("스캔하는 중...\n100%", Game.Get<UnityEngine.UI.Text>("scanText").text);
        // The GridCell probes are gone once the scan ends.
        Assert.Empty(Object.FindObjectsOfType<GridCell>());
        var blocks = Scanned;
        Assert.Equal($"총 블럭 개수: {blocks.Length} 개", Game.Get<UnityEngine.UI.Text>("blocksCountText").text);
        Assert.All(blocks, b => Assert.Equal("Blocks", b.transform.parent.name));
        // A block at (-3, 3, 1) sits on the -X face. None appear inside the box at (-1, 3, 1) or
        // beyond it at x 5.
        Assert.Contains(blocks, b => b.transform.position == new Vector3(-3, 3, 1));
        Assert.DoesNotContain(blocks, b => b.transform.position == new Vector3(-1, 3, 1) || b.transform.position.x == 5);
        // Each block takes the colour of the texture half it touched: red where x < 0, blue
        // otherwise.
        Assert.All(blocks, b => Assert.Equal(b.transform.position.x < 0 ? Color.red : Color.blue, b.extractedColor));
        Import(game, WriteBox());
        // A new import removes the blocks from the previous scan.
        Assert.Empty(Scanned);
    }

    [Fact]
    public void SlidersAndTheColourSwitchColourTheBlocksAndTheirMaterial()
    {
        using var game = new Game();
        // showExtractedColor is static and outlives a test, so it is reset before scanning.
        ColorToggleSwitch.showExtractedColor = false;
        Scan(game);
        var red = Scanned.First(b => b.extractedColor == Color.red).GetComponentInChildren<Drag>();
        // With the switch off, moving gSlider to 310 leaves the red block at FF0000.
        game.Run("set gSlider 310");
        Assert.Equal("FF0000", red.originalMat.name);
        // Switching on applies the slider: green 60, hex 3C, gives FF3C00. Later, 450 shows green
        // 200, hex C8, as FFC800.
        game.Run("click ColorToggleSwitch");
        Assert.Equal("FF3C00", red.originalMat.name);
        Assert.Equal("60", Game.Get<UnityEngine.UI.Text>("gText").text);
        game.Run("set gSlider 450");
        Assert.Equal("FFC800", red.originalMat.name);
        // Switching off again gives FFFF00, and the renderer shares the very material the block
        // holds.
        game.Run("click ColorToggleSwitch");
        Assert.Equal("FFFF00", red.originalMat.name);
        Assert.Same(red.originalMat, red.GetComponentInChildren<Renderer>().sharedMaterial);
        game.Run("click Btn_BlockMenu", "click DetailCounterOpen");
        Assert.Contains(Game.Obj("content").GetComponentsInChildren<UnityEngine.UI.Text>(), t => t.text == "FFFF00");
    }

    [Fact]
    public void SavingTheScanWritesBlockXmlAndHandsTheDialogToTheDatabaseSave()
    {
        using var game = new Game();
        Scan(game);
        var path = Path.Combine(Game.Temp(), "scan.xml");
        // A cancelled save dialog writes nothing.
        game.Run("click OnSaveClick", "cancel");
        Assert.False(File.Exists(path));
        game.Run("click OnSaveClick");
        Assert.Contains("with the database toggle", game.Output);
        // This line picks the path, turns on the database toggle and sets category 2.
        game.Run($"file {path} db category 2");
        // The file matches the in-memory document once line breaks and double-space indents are
        // stripped.
        Assert.Equal(File.ReadAllText(path).Replace("\r", "").Replace("\n", "").Replace("  ", ""), Save.SA.xmlDoc.OuterXml);
        var load = Object.FindObjectOfType<Load>();
        load.folderName = Path.GetDirectoryName(path);
        // Reading the file back yields one entry per scanned block.
        Assert.Equal(Scanned.Length, load.ReadBlocks("scan.xml").Count);
        // The build name comes from the file name. The database save is refused because nobody is
        // signed in.
        Assert.Equal("scan", Save.SA.inputNameTxt.text);
        Assert.Contains("Popup: please log in", game.Output);
    }

    [Fact]
    public void DeleteAllRemovesTheScannedBlocks()
    {
        using var game = new Game();
        Scan(game);
        Assert.NotEmpty(Scanned);
        game.Run("click 블럭 모두 삭제하기");
        Assert.Empty(Scanned);
    }

    [Fact]
    public void ExportWritesOneModelPerBlockAndNothingWithoutBlocks()
    {
        using var game = new Game();
        var path = Path.Combine(Game.Temp(), "blocks.fbx");
        game.Run("click 블럭을 FBX로 내보내기", "file " + path);
        var fbx = File.ReadAllText(path);
        // A split yields one more piece than there are markers, so 4 pieces mean 3 models, one per
        // block.
        Assert.Equal(3, fbx.Split("Model::").Length - 1);
        Assert.Equal(3, fbx.Split("Geometry::").Length - 1);
        Assert.Contains("\"DiffuseColor\", \"Color\", \"\", \"A\",1,1,1", fbx);
        foreach (Transform block in GameObject.Find("Blocks").transform) Object.Destroy(block.gameObject);
        // Unity destroys objects at the end of a frame, so one frame runs before the empty-board
        // export.
        game.Frames(1);
        game.Run("click 블럭을 FBX로 내보내기");
        // With no blocks, the export only warns and never opens the browser.
        Assert.Contains("Warning: 블럭이 없습니다.", game.Output);
        Assert.False(SimpleFileBrowser.FileBrowser.IsOpen);
    }
}
