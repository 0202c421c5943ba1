/*
 * The tests drive the start menu and lobby with HostSession commands set up by Launch. They check
 * which windows are active, which scene has loaded, whether the host quit, the saved and applied
 * volume, and the dropdown sample's text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;
using static Launch;

public class MenuTests
{
    [Fact]
    public void MenuWindowsStartHiddenOpenAndClosePlayLoadsTheBoardAndExitQuits()
    {
        HostSession host = Start();
        Assert.False(Active("Menu/Credits") || Active("Menu/Options"));
        host.Do("call Menu OpenWindowCredit", "call Menu OpenWindowOptions");
        Assert.True(Active("Menu/Credits") && Active("Menu/Options"));
        host.Do("call Menu CloseWindowCredit", "call Menu CloseWindowOptions");
        Assert.False(Active("Menu/Credits") || Active("Menu/Options"));

        host.Do("call Menu LoadScene", "wait 0.1");
        Assert.Equal("GaldeniaScene", Engine.sceneName);

        // ExitGame runs in a new session, since the session above has left the menu for the board.
        host = Start("call Menu ExitGame");
        Assert.True(host.Quit);
    }

    [Fact]
    public void LobbyButtonsLoadTheScenes()
    {
        HostSession host = Game("call Lobby LoadScene", "wait 0.1");
        Assert.Equal("GaldeniaScene", Engine.sceneName);
        host.Do("call Lobby ExitLobby", "wait 0.1");
        Assert.Equal("StartScene", Engine.sceneName);
    }

    [Fact]
    public void VolumeStartsAtHalfIsSavedWhenMovedAndRestoredOnTheNextLaunch()
    {
        // Deleting the file lets the default volume apply; the third launch uses the same
        // Launch.Prefs path, so it reads what this session saved.
        System.IO.File.Delete(Prefs);
        HostSession host = Start("call Menu OpenWindowOptions");
        Assert.Equal(0.5f, Get<Slider>("Menu/Options/Volume").value);
        Assert.True(Scenes.Mixer.GetFloat("MasterVolume", out float db));
        // The mixer takes decibels: 20 · log10(0.5) ≈ -6.02, and further down 20 · log10(0.25) ≈
        // -12.04.
        Assert.Equal(-6.02f, db, 0.01f);
        Assert.Contains("MasterVolume_Linear01=0.5", System.IO.File.ReadAllText(Prefs));

        host.Execute("set Menu/Options/Volume value 0.25");
        Scenes.Mixer.GetFloat("MasterVolume", out db);
        Assert.Equal(-12.04f, db, 0.01f);

        Start("call Menu OpenWindowOptions");
        Assert.Equal(0.25f, Get<Slider>("Menu/Options/Volume").value);
        Scenes.Mixer.GetFloat("MasterVolume", out db);
        Assert.Equal(-12.04f, db, 0.01f);
    }

    [Fact]
    public void DropdownSampleAsksForAChoiceThenShowsBothValues()
    {
        HostSession host = Start("call Menu OpenWindowOptions", "call Menu/Options/Dropdowns OnButtonClick");
        Assert.Equal("Error: Please make a selection", Get<TMP_Text>("Menu/Options/Dropdowns/Selection").text);

        host.Do("set Menu/Options/Dropdowns/WithoutPlaceholder value 1", "set Menu/Options/Dropdowns/WithPlaceholder value 2",
            "call Menu/Options/Dropdowns OnButtonClick");
        // Both values appear joined by " - ", WithoutPlaceholder's first.
        Assert.Equal("Selected values:\n1 - 2", Get<TMP_Text>("Menu/Options/Dropdowns/Selection").text);
    }
}
