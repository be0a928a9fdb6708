/*
 * Checks saving the board as XML to the local folder and to the Sample resources, and loading it
 * back in three ways: all at once, one block at a time, or through guides that advance as the
 * player places blocks. Saved reads a local save from myblocks under the Data path that Game
 * assigns. Blocks is the parent of every block on the board. Loading onto a board that still has
 * blocks first asks whether to save it.
 */
using System.Xml;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class SaveLoadTests
{
    static string Saved(Game game, string name) => File.ReadAllText(Path.Combine(game.Data, "myblocks", name + ".xml"));
    static Transform Blocks => GameObject.Find("Blocks").transform;

    [Fact]
    public void SavesTheBoardToTheLocalAndAResourcesFolder()
    {
        using var game = new Game();
        // Block 1 is made blue and its model is turned 90° about y, so its saved attributes differ
        // from the defaults.
        Game.Block(1).GetChild(0).GetComponent<Drag>().SetColor(Color.blue);
        Save.ModelOf(Game.Block(1).GetChild(0)).eulerAngles = new Vector3(0, 90, 0);
        // LOCAL FOLDER writes myblocks/house.xml, and Sample writes the same document into the
        // Sample resources.
        game.Run("click Btn_FileMenu", "type inputNameTxt house", "click LOCAL FOLDER", "click Sample");
        var doc = new XmlDocument();
        doc.LoadXml(Saved(game, "house"));
        var second = (XmlElement)doc.GetElementsByTagName("Block")[1];
        Assert.Equal(3, doc.GetElementsByTagName("Block").Count);
        Assert.Equal("Cube 2 1 0 0 90 0 0000FF", string.Join(" ", new[] { "name", "x", "y", "z", "rx", "ry", "rz", "color" }.Select(second.GetAttribute)));
        Assert.Equal(doc.OuterXml, Save.SA.xmlDoc.OuterXml);
        // The resource copy is indented, so line breaks and indents are stripped before comparing.
        Assert.Equal(doc.OuterXml, Resources.Load<TextAsset>("BlockData/Sample/house").text.Replace("\r", "").Replace("\n", "").Replace("  ", ""));
    }

    [Fact]
    public void LoadListShowsFolderFilesAndLoadsOnAnEmptyBoard()
    {
        using var game = new Game();
        // Opening and closing an empty local list must log no exception.
        game.Run("click Btn_LoadMenu", "click LOCAL FOLDER", "click XClick");
        Assert.DoesNotContain("Exception", game.Output);
        game.Run("click Btn_FileMenu", "type inputNameTxt house", "click LOCAL FOLDER", "click Btn_LoadMenu", "click LOCAL FOLDER");
        Assert.Equal("house.xml", Game.Obj("ListContent").GetComponentInChildren<UnityEngine.UI.Text>().text);
        game.Run("click XClick", "click Sample");
        Assert.Equal("Tower", Game.Obj("ListContent").GetComponentInChildren<UnityEngine.UI.Text>().text);
        // Clears the board, with one frame for the deferred destroy, so loading skips the save
        // prompt.
        foreach (Transform block in Blocks) Object.Destroy(block.gameObject);
        game.Frames(1);
        game.Run("click Tower");
        Assert.Equal(3, Blocks.childCount);
        var body = Game.Block(1).GetChild(0);
        // Tower's block 1 lies at (4, 3, 4), is turned 90°, and has a green material named 00FF00.
        // The name field then shows Tower and the list returns to the folder names.
        Assert.Equal(new Vector3(4, 3, 4), body.position);
        Assert.Equal(90, Save.ModelOf(body).eulerAngles.y, 3);
        Assert.Equal("00FF00", body.GetComponent<Drag>().originalMat.name);
        Assert.Equal(Color.green, body.GetComponentInChildren<Renderer>().sharedMaterial.color);
        Assert.Equal("Tower", Save.SA.inputNameTxt.text);
        Assert.Equal(new[] { "LOCAL FOLDER", "Sample" }, Game.Obj("ListContent").GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
    }

    [Fact]
    public void PromptSavesOnYesClearsOnBothAndFreesTheList()
    {
        using var game = new Game();
        game.Run("click Btn_LoadMenu", "click Sample", "click Tower");
        // Loading onto a non-empty board opens SaveYesNo and disables XClick until the prompt is
        // answered.
        Assert.True(Game.Obj("SaveYesNo").activeSelf);
        Assert.False(Game.Get<UnityEngine.UI.Button>("XClick").interactable);
        Assert.Equal(3, Blocks.childCount);
        // Yes saves the current board as NewBlocks, then replaces it with Tower's three blocks.
        game.Run("click SaveYesClick");
        Assert.Contains("<Block name=\"Cube\" x=\"2\"", Saved(game, "NewBlocks"));
        Assert.Equal(new Vector3(4, 1, 4), Game.Block(0).position);
        Assert.Equal(3, Blocks.childCount);
        Assert.True(Game.Get<UnityEngine.UI.Button>("XClick").interactable);
        Assert.False(Game.Obj("SaveYesNo").activeSelf);

        // A planted guide shows that answering No also clears guides.
        Object.Instantiate(Resources.Load<GameObject>("MadeGuide"));
        game.Run("click Sample", "click Tower", "click SaveNoClick");
        Assert.Equal(3, Blocks.childCount);
        Assert.Null(GameObject.FindWithTag("MadeGuide"));
        Assert.True(Game.Get<UnityEngine.UI.Button>("XClick").interactable);
    }

    [Fact]
    public void StepLoadPlacesTheBlocksOneAtATimeInFileOrder()
    {
        using var game = new Game();
        foreach (Transform block in Blocks) Object.Destroy(block.gameObject);
        // With isStep on, one block appears at once and one more after each 0.5 s, in file order.
        game.Run("click Btn_LoadMenu", "click isStep", "click Sample", "click Tower");
        Assert.Equal(1, Blocks.childCount);
        game.Run("wait 0.5");
        Assert.Equal(2, Blocks.childCount);
        Assert.Equal(new Vector3(4, 3, 4), Game.Block(1).position);
        game.Run("wait 0.5");
        Assert.Equal(3, Blocks.childCount);
    }

    [Fact]
    public void StepMadeGuideAdvancesWhenOneBlockTouchesAllItsPoints()
    {
        using var game = new Game();
        // isStepMade shows a guide for Tower's first block at (4, 1, 4).
        game.Run("click Btn_LoadMenu", "click isStepMade", "click Sample", "click Tower", "click SaveNoClick");
        var guide = GameObject.FindWithTag("MadeGuide");
        Assert.Equal(new Vector3(4, 1, 4), guide.transform.position);
        // Two blocks that each cover only part of the guide leave it in place.
        Game.Block(0).position = new Vector3(3, 1, 4);
        Game.Block(1).position = new Vector3(5, 1, 4);
        game.Frames(3);
        Assert.True(guide);
        // Dragging block 0 onto (4, 1, 4) covers the guide. A sound plays, the guide goes, and the
        // next one appears at (4, 3, 4).
        game.Run(Game.MouseAt(new Vector3(3, 1, 4)), "press", Game.MouseAt(new Vector3(4, 1, 4)), "up");
        Assert.Contains("AudioSource.Play", game.Output);
        Assert.False(guide);
        Assert.Equal(new Vector3(4, 3, 4), GameObject.FindWithTag("MadeGuide").transform.position);
        // Block 2 first covers (4, 3, 4) and then moves on to (6, 1, 4). After that, the
        // completion popup is logged.
        Game.Block(2).position = new Vector3(4, 3, 4);
        game.Frames(3);
        Game.Block(2).position = new Vector3(6, 1, 4);
        game.Frames(3);
        Assert.Contains("Popup: 완성되었습니다!", game.Output);
    }
}
