/*
 * Drives the main menu through the shared test helpers: each test clicks buttons by name, reads
 * components and checks what the menu changed. Persistence tests set a value, spoil the live
 * state, call Boot and expect the saved value to come back. The tests assume they start on the
 * main menu, and the later ones check scene loading, quitting, the social links through the
 * captured log, and the menu audio listener.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// GameObject.Find returns only active objects, so a hidden panel counts as not active here.
    /// </summary>
    static bool Active(string name) => GameObject.Find(name) != null;

    [Fact]
    public void MenuOpensEachPanelAndComesBack()
    {
        Assert.True(Active("MainMenuPanel"));
        // At the start only the main panel may be visible, so any one of the four sub-panels being
        // shown fails.
        Assert.False(Active("SettingsPanel") || Active("HistoryPanel") || Active("ControlsPanel") || Active("SocialPanel"));

        Click("Settings");
        Assert.True(Active("SettingsPanel"));
        Assert.False(Active("MainMenuPanel"));
        // Panels replace each other, so Back must bring the main panel back before the next button
        // can be clicked.
        Click("Back");
        Click("History");
        Assert.True(Active("HistoryPanel"));
        Click("Back");
        Click("Controls");
        Assert.True(Active("ControlsPanel"));
        Click("Back");
        Assert.True(Active("MainMenuPanel"));
        Assert.False(Active("ControlsPanel"));
        Click("Social");
        Assert.True(Active("SocialPanel"));
    }

    [Fact]
    public void VolumeIsSavedAndRestoredAtTheNextStart()
    {
        Click("Settings");
        // Setting Slider.value fires its change callback, so the volume must be applied at once,
        // without a button.
        Find<Slider>("Volume").value = 0.3f;
        Assert.Equal(0.3f, AudioListener.volume);

        // Resetting the live volume means the 0.3 after Boot can only come from saved preferences.
        AudioListener.volume = 1f;
        Boot();
        Assert.Equal(0.3f, AudioListener.volume);
        Click("Settings");
        Assert.Equal(0.3f, Find<Slider>("Volume").value);
    }

    [Fact]
    public void ResolutionIsListedChosenAndKept()
    {
        Click("Settings");
        Dropdown dropdown = Find<Dropdown>("Resolution");
        // One option per available resolution, written as "width x height"; the test expects the
        // second entry to be 1366 x 768.
        Assert.Equal(Screen.resolutions.Length, dropdown.options.Count);
        Assert.Equal("1366 x 768", dropdown.options[1].text);

        dropdown.value = 1;
        Assert.Equal(1366, Screen.width);
        Assert.Equal(768, Screen.height);

        // Changing the resolution before Boot shows that the 1366 afterwards comes from the stored
        // choice.
        Screen.SetResolution(1920, 1080, true);
        Boot();
        Assert.Equal(1366, Screen.width);
        Click("Settings");
        Assert.Equal(1, Find<Dropdown>("Resolution").value);
    }

    [Fact]
    public void HistoryShowsTheLastMatchOnceNewestFirstWithoutTestMatches()
    {
        Click("History");
        Assert.Equal("No se ha jugado ningún partido aún.", Text("HistoryText"));

        // Two of the three stored lines are test matches, which must never appear in the shown
        // history.
        PlayerPrefs.SetString("MatchHistory", "Raimon 1 - 0 Inazuma Japon\nPrueba 3 - 3\nTest 0 - 9");
        PlayerPrefs.SetString("LastMatchResult", "Raimon 0 - 2 Inazuma Japon");
        PlayerPrefs.Save();
        Boot();
        // Booting twice checks that the last result is added to the history once, not once per
        // start.
        Boot();
        Click("History");
        Assert.Equal("Raimon 0 - 2 Inazuma Japon\nRaimon 1 - 0 Inazuma Japon", Text("HistoryText"));
    }

    [Fact]
    public void PlayLoadsTheMatch()
    {
        Click("Play");
        Assert.Equal("Match", SceneManager.GetActiveScene().name);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(Object.FindObjectOfType<ScoreManager>());
    }

    [Fact]
    public void ExitQuitsAndSavesThePreferences()
    {
        // The value is set but not saved, so finding the key in the file shows that Exit saved it.
        PlayerPrefs.SetInt("Resolution", 2);
        Click("Exit");
        Assert.True(Engine.QuitRequested);
        Assert.Contains("\"Resolution\"", File.ReadAllText(PlayerPrefs.path));
    }

    [Fact]
    public void SocialButtonsOpenTheirFourAddresses()
    {
        Click("Social");
        // Every button must write its own OpenURL line to the log, which is then searched for each
        // expected address.
        foreach (string button in new[] { "Twitter", "Twitch", "YouTube", "Discord" }) Click(button);
        foreach (string url in new[] { "https://x.com/exampleplayer", "https://www.twitch.tv/exampleplayer",
                                       "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID/", "https://discord.gg/EXAMPLE_INVITE" })
            Assert.Contains("[OpenURL] " + url, log.ToString());
    }

    [Fact]
    public void MenuListenerIsOnOnlyInTheMenu()
    {
        AudioListener listener = Find<AudioListener>("Main Camera");
        // In the menu, a disabled listener must be enabled again within one frame.
        listener.enabled = false;
        Engine.Frame();
        Assert.True(listener.enabled);

        StartMatch();
        // Outside the menu, a new listener carrying MenuAudioListener must be switched off within
        // 0.1 seconds.
        var camera = new GameObject("Camara con oído");
        listener = camera.AddComponent<AudioListener>();
        camera.AddComponent<MenuAudioListener>();
        Wait(0.1f);
        Assert.False(listener.enabled);
    }
}
