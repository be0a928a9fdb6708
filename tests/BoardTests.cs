/*
 * Drives the block board with scripted mouse, wheel, key and button input, then checks the camera
 * rig, the focused block and its guide lines, sorting, and the block counter. Each test builds a
 * fresh Game and feeds it command strings through Game.Run, which runs the frames each command
 * needs. It then reads the scene state directly. World positions become screen points through
 * Game.MouseAt, so they depend on the main camera's starting pose. The rig itself holds the yaw
 * and its first child holds the pitch.
 */
using Object = UnityEngine.Object;
using UnityEngine;
using Xunit;

public class BoardTests
{
    /// <summary>
    /// Looked up on every use, not cached, so each test reads the rig of its own freshly built
    /// scene.
    /// </summary>
    static Transform Rig => GameObject.Find("CameraRig").transform;

    [Fact]
    public void DraggingEmptySpaceOrbitsWithinLimitsAndCameraResetReturns()
    {
        using var game = new Game();
        // The press at x 100 starts on empty floor. Moving 40 and then 10 more pixels already
        // reaches the 45° yaw limit.
        game.Run("mouse 100 550", "press", "mouse 140 550", "mouse 150 550");
        Assert.Equal(45, Rig.localEulerAngles.y, 1);
        // Another 10 px past the limit leaves the yaw at 45.
        game.Run("mouse 160 550");
        Assert.Equal(45, Rig.localEulerAngles.y, 1);
        // Moving back 10 px gives 40, counted from the clamped 45 rather than from the running
        // total of the drag.
        game.Run("mouse 155 550", "mouse 150 550");
        Assert.Equal(40, Rig.localEulerAngles.y, 1);
        // A downward drag of 60 px pitches the child to 335°, that is -25°.
        game.Run("mouse 150 560", "mouse 150 600", "mouse 150 610", "up");
        Assert.Equal(335, Rig.GetChild(0).localEulerAngles.x, 1);
        // CameraReset sits in the block menu, so the menu opens first. Both rotations then return
        // to identity.
        game.Run("click Btn_BlockMenu", "click CameraReset");
        Assert.Equal(Quaternion.identity, Rig.localRotation);
        Assert.Equal(Quaternion.identity, Rig.GetChild(0).localRotation);
        // A drag that starts on the block at (0, 1, 0) moves the block instead of orbiting, so the
        // rig stays at identity.
        game.Run(Game.MouseAt(new Vector3(0, 1, 0)), "press", "mouse 500 300", "up");
        Assert.Equal(Quaternion.identity, Rig.localRotation);
    }

    [Fact]
    public void CameraPivotTurnsByQuarterStepsAndToTheTopView()
    {
        using var game = new Game();
        var rotate = Object.FindObjectOfType<CameraRotate>();
        // From the start, one LeftClick gives quarter-turn state 1 with the pivot at yaw 270°.
        game.Run("click Btn_BlockMenu", "click LeftClick");
        Assert.Equal(1, rotate.cameraRotStateRL);
        Assert.Equal(270, rotate.cameraPivot.eulerAngles.y, 1);
        // Two RightClicks from state 1 end at state 3, and UpClick tips the pivot to 90° pitch for
        // the top view.
        game.Run("click RightClick", "click RightClick", "click UpClick");
        Assert.Equal(3, rotate.cameraRotStateRL);
        Assert.True(rotate.isCameraRotStateUp);
        Assert.Equal(90, rotate.cameraPivot.eulerAngles.x, 1);
    }

    [Fact]
    public void PressedBlockIsFocusedDraggedWithGuideLinesAndSnapped()
    {
        using var game = new Game();
        var block = Game.Block(0);
        // Pressing block 0 tags its body FocusBlock, and while dragged the block follows the mouse
        // unsnapped to x 4.7.
        game.Run(Game.MouseAt(new Vector3(0, 1, 0)), "press", Game.MouseAt(new Vector3(4.7f, 1, 3.4f)));
        Assert.Equal("FocusBlock", block.GetChild(0).tag);
        Assert.Equal(4.7f, block.position.x, 1);
        // The downward guide shows its line scaled to the block's height of 1, with its end on the
        // floor at y 0. The upward guide stays hidden.
        var down = GameObject.Find("GuideCube(Down)").transform;
        Assert.True(down.GetChild(0).gameObject.activeSelf);
        Assert.Equal(1, down.localScale.y, 3);
        Assert.Equal(0, down.GetChild(1).position.y, 3);
        Assert.False(Game.Obj("GuideCube(Up)").transform.GetChild(0).gameObject.activeSelf);
        // On release the block snaps to multiples of 2. For x, 4.7 / 2 = 2.35 rounds to 2, giving
        // 4. For z, 3.4 / 2 = 1.7 rounds to 2, giving 4. The guide line hides again.
        game.Run("up");
        Assert.Equal(new Vector3(4, 1, 4), block.position);
        Assert.False(down.GetChild(0).gameObject.activeSelf);
        game.Run("click Btn_BlockMenu", "click GridOnOff", Game.MouseAt(new Vector3(4, 1, 4)), "press", Game.MouseAt(new Vector3(6, 1, 4)));
        Assert.False(down.GetChild(0).gameObject.activeSelf);
        // With GridOnOff switched, PlusClick moves z from 4 to 6, and a release at x 6.7 still
        // snaps to 6. The switch hides the guides but keeps snapping.
        game.Run("up", "click PlusClick", Game.MouseAt(new Vector3(6, 1, 6)), "press", Game.MouseAt(new Vector3(6.7f, 1, 6)), "up");
        Assert.Equal(new Vector3(6, 1, 6), block.position);
        // Pressing and releasing on empty screen space drops the focus.
        game.Run("mouse 5 5", "press", "up");
        Assert.Null(GameObject.FindWithTag("FocusBlock"));
    }

    [Fact]
    public void PlusAndMinusMoveTheFocusedBlockAlongTheViewAxis()
    {
        using var game = new Game();
        var block = Game.Block(0);
        // In the default view, PlusClick moves the focused block one step of 2 along +z.
        game.Run(Game.MouseAt(new Vector3(0, 1, 0)), "press", "up", "click Btn_BlockMenu", "click PlusClick");
        Assert.Equal(new Vector3(0, 1, 2), block.position);
        // After LeftClick the same button moves along -x. After UpClick, MinusClick moves along
        // +y. The body stays at local zero throughout.
        game.Run("click LeftClick", "click PlusClick");
        Assert.Equal(new Vector3(-2, 1, 2), block.position);
        game.Run("click UpClick", "click MinusClick");
        Assert.Equal(new Vector3(-2, 3, 2), block.position);
        Assert.Equal(Vector3.zero, block.GetChild(0).localPosition);
    }

    [Fact]
    public void WheelMovesTheBlockFineWithCtrlSnapsAfterwardsAndZoomsWithoutFocus()
    {
        using var game = new Game();
        var block = Game.Block(0);
        // Without Ctrl, one wheel notch moves the focused block a full step of 2 along z.
        game.Run(Game.MouseAt(new Vector3(0, 1, 0)), "press", "up", "scroll 0.1");
        Assert.Equal(new Vector3(0, 1, 2), block.position);
        // Holding LeftControl clears isDontGrd, and the next 0.1 notch moves the block only 0.5,
        // to z 2.5.
        game.Run("hold LeftControl");
        Assert.False(block.GetChild(0).GetComponent<CustomGrid>().isDontGrd);
        Input.Scroll(0.1f);
        game.Frames(1);
        Assert.Equal(2.5f, block.position.z, 3);
        // Releasing Ctrl snaps z back to 2, since 2.5 / 2 = 1.25 rounds to 1.
        game.Run("release LeftControl");
        Assert.Equal(new Vector3(0, 1, 2), block.position);
        // With no block focused, the wheel zooms the camera instead, to local z -25.
        game.Run("mouse 5 5", "press", "up", "scroll 0.1");
        Assert.Equal(-25, Camera.main.transform.localPosition.z, 3);
    }

    [Fact]
    public void TurningTheFocusedBlockTurnsItsModelAndGuideLines()
    {
        using var game = new Game();
        var body = Game.Block(0).GetChild(0);
        var guides = body.GetComponentInChildren<GuideLineParent>().transform;
        // RotateX turns the model and the guide lines together to 90° about x.
        game.Run(Game.MouseAt(new Vector3(0, 1, 0)), "press", "up", "click Btn_BlockMenu", "click RotateX");
        Assert.Equal(Quaternion.Euler(90, 0, 0), guides.GetComponent<GuideLineParent>().model.rotation);
        Assert.Equal(Quaternion.Euler(90, 0, 0), guides.rotation);
        // RotateY turns only the model. Its new turn is multiplied on the left, so it is about
        // world y. The guide lines keep their 90° x rotation.
        game.Run("click RotateY");
        Assert.Equal(Quaternion.Euler(90, 0, 0), guides.rotation);
        Assert.Equal(Quaternion.Euler(0, 90, 0) * Quaternion.Euler(90, 0, 0), guides.GetComponent<GuideLineParent>().model.rotation);
    }

    [Fact]
    public void SortOrdersFromTheCentreRaisesDetachedAndOffGridBlocksAndRemovesOverlaps()
    {
        using var game = new Game();
        // The first Sort click only shows the centre marker and relabels the button. The second
        // click does the sorting.
        game.Run("click Btn_BlockMenu", "click Sort");
        Assert.True(Game.Obj("center").activeSelf);
        Assert.Equal("center", Game.Get<TMPro.TMP_Text>("sortBtnTxt").text);
        var last = Game.Block(2);
        game.Run("click Sort");
        Assert.Contains("모든 블럭을 성공적으로 정렬하였습니다.", game.Output);
        Assert.Equal(new Vector3(0, 1, 0), Game.Block(0).position);
        Assert.Equal("Sort", Game.Get<TMPro.TMP_Text>("sortBtnTxt").text);

        // Adds one cube floating at height 1.5, one half a unit below it that overlaps it, and one
        // floating next to the origin.
        foreach (var at in new[] { new Vector3(11, 1.5f, 10), new Vector3(11, 1, 10), new Vector3(2, 1.5f, 0) })
            Object.Instantiate(Resources.Load<GameObject>("Block/Cube"), at, Quaternion.identity, GameObject.Find("Blocks").transform);
        // This time the sort logs the detached-block message. Four of the six blocks remain, and
        // the first child ends at height 11.
        game.Run("click Sort", "click Sort");
        Assert.Contains("떨어져 있는 블럭이 있어 정렬을 진행할 수 없습니다.", game.Output);
        Assert.Equal(4, GameObject.Find("Blocks").transform.childCount);
        Assert.Equal(new Vector3(11, 11, 10), Game.Block(0).position);
    }

    [Fact]
    public void DetailCounterListsEachKindAndColourAndClearsWhenClosed()
    {
        using var game = new Game();
        // Colouring block 1 red gives the counter two kind-and-colour pairs for three blocks.
        Game.Block(1).GetComponentInChildren<Drag>().SetColor(Color.red);
        game.Run("click Btn_BlockMenu", "click DetailCounterOpen");
        Assert.Equal("Total 3 blocks", Game.Get<UnityEngine.UI.Text>("totalBlocks").text);
        var content = Game.Obj("content").transform;
        Assert.Equal(2, content.childCount);
        // Row 1 is the red pair. Its texts give the kind, the colour in hex and the count, and its
        // second Image shows the colour.
        var texts = content.GetChild(1).GetComponentsInChildren<UnityEngine.UI.Text>();
        Assert.Equal(new[] { "Cube", "FF0000", "1 blocks" }, new[] { texts[0].text, texts[1].text, texts[2].text });
        Assert.Equal(Color.red, content.GetChild(1).GetComponentsInChildren<UnityEngine.UI.Image>()[1].color);
        // Closing the counter removes every row.
        game.Run("click DetailCounterClose");
        Assert.Equal(0, content.childCount);
    }
}
