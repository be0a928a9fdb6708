/*
 * Drives the app through Game.Run commands such as "click Btn_FileMenu". The tests check the
 * side-menu panels, the zoom buttons, the two setting switches, the designer registration panel
 * and the storage permission request. Each test builds its Game in a using declaration, so the
 * Game is disposed when the test ends.
 */
using UnityEngine;
using Xunit;

public class AppTests
{
    [Fact]
    public void SideMenuOpensOnePanelAndASecondClickClosesIt()
    {
        using var game = new Game();
        game.Run("click Btn_FileMenu");
        Assert.True(Game.Obj("FileSide").activeSelf);
        // Opening a second menu closes the one already open, and clicking a menu's button again
        // closes that menu.
        game.Run("click Btn_LoadMenu");
        Assert.False(Game.Obj("FileSide").activeSelf);
        Assert.True(Game.Obj("LoadSide").activeSelf);
        game.Run("click Btn_LoadMenu");
        Assert.False(Game.Obj("LoadSide").activeSelf);
        game.Run("click Btn_FileMenu");
        Assert.True(Game.Obj("FileSide").activeSelf);
    }

    [Fact]
    public void ZoomButtonsMoveTheCamera()
    {
        using var game = new Game();
        game.Run("click ClickPlus");
        // By these numbers each zoom click moves the camera 5 units along local z: one plus click
        // ends at -25, and two minus clicks then reach -35.
        Assert.Equal(-25, Camera.main.transform.localPosition.z, 3);
        game.Run("click ClickMinus", "click ClickMinus");
        Assert.Equal(-35, Camera.main.transform.localPosition.z, 3);
    }

    [Fact]
    public void SwitchesFlipTheirSettingAndSlider()
    {
        using var game = new Game();
        // The static settings are read first, so the checks hold whatever values an earlier test
        // left.
        bool sql = ToggleSwitch.isSQL, extracted = ColorToggleSwitch.showExtractedColor;
        game.Run("click ToggleSwitch", "click ColorToggleSwitch");
        Assert.Equal(!sql, ToggleSwitch.isSQL);
        // The slider shows the opposite of the setting: 0 when the setting is on, 1 when it is
        // off.
        Assert.Equal(ToggleSwitch.isSQL ? 0 : 1, Game.Get<UnityEngine.UI.Slider>("ToggleSwitch").value);
        Assert.Equal(!extracted, ColorToggleSwitch.showExtractedColor);
        Assert.Equal(ColorToggleSwitch.showExtractedColor ? 0 : 1, Game.Get<UnityEngine.UI.Slider>("ColorToggleSwitch").value);
        game.Run("click ToggleSwitch", "click ColorToggleSwitch");
        Assert.Equal(sql, ToggleSwitch.isSQL);
    }

    [Fact]
    public void DesignerPanelIsHiddenUntilOpenedAndOpensTheRegistrationPage()
    {
        using var game = new Game();
        Assert.False(Game.Obj("DesignerRegister").activeSelf);
        game.Run("click DesignerRegisterOpen", "click OnRegisterButtonClick");
        Assert.Contains("OpenURL https://web.example/designer_register.php", game.Output);
        game.Run("click OnCloseButtonClick");
        Assert.False(Game.Obj("DesignerRegister").activeSelf);
    }

    [Fact]
    public void StoragePermissionsAreAskedOnceGranted()
    {
        // The stub's granted set is static and nothing shown clears it. So the first Game's grant
        // still holds, and the second Game asks for nothing.
        using (var first = new Game()) Assert.True(UnityEngine.Android.Permission.HasUserAuthorizedPermission("android.permission.READ_EXTERNAL_STORAGE"));
        using var second = new Game();
        Assert.DoesNotContain("Permission requested", second.Output);
    }
}
