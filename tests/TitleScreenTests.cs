/*
 * Checks the title screen through its panels' public methods on the scene TitleScene builds. Start
 * runs 4 s so the intro has ended: the foreground fader is clear, the music is at 0.1 and the
 * logo's PopIn is set. Every panel call is followed by a second of run so its transition finishes
 * before the asserts. PlayerPrefs carry state in and out: volumes read on open and written on
 * back, files shown and erased, and the chosen file stored as ActiveFile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The title screen through its panels' own methods, on the scene the example builds.
/// </summary>
public class TitleScreenTests : EngineTest
{
    static TitleScene Start()
    {
        TitleScene scene = TitleScene.Build();
        EngineLoop.Run(4f);
        return scene;
    }

    [Fact]
    public void TitleMenuOpensFileSelectAndOptions()
    {
        TitleScene s = Start();
        Assert.Equal(0f, s.faderPanelFG.color.a);
        Assert.Equal(0.1f, s.music.volume, 3);
        Assert.Contains("PopIn", s.logo.triggers);
        Assert.True(s.titlePanel.gameObject.activeSelf);
        Assert.Equal(new[] { "Play", "Options", "Quit" }, new[] { s.titlePanel.playText.text, s.titlePanel.optionsText.text, s.titlePanel.quitText.text });

        s.titlePanel.CallPlay();
        EngineLoop.Run(1f);
        Assert.False(s.titlePanel.gameObject.activeSelf);
        Assert.True(s.fileSelectPanel.gameObject.activeSelf);

        s.fileSelectPanel.CallBack();
        EngineLoop.Run(1f);
        s.titlePanel.CallOptions();
        EngineLoop.Run(1f);
        Assert.True(s.optionsPanel.gameObject.activeSelf);
        Assert.False(s.titlePanel.gameObject.activeSelf);
    }

    [Fact]
    public void AudioSettingsAreSavedOnBack()
    {
        // Stored volumes that the audio panel reads when it opens.
        PlayerPrefs.SetFloat("MusicVolume", 0.05f);
        PlayerPrefs.SetFloat("SFXVolume", 0.4f);
        TitleScene s = Start();
        s.titlePanel.CallOptions();
        EngineLoop.Run(1f);
        s.optionsPanel.CallClose(s.audioPanel);
        EngineLoop.Run(1f);
        Assert.Equal("Music", s.audioPanel.musicText.text);
        Assert.Equal(0.05f, s.audioPanel.musicSlider.value);
        // The music label shows 25% for a stored 0.05, so the percentage shown is not the raw
        // slider value.
        Assert.Equal(0.25f.ToString("p0"), s.audioPanel.musicValue.text);

        Assert.Equal(0.4f, s.audioPanel.sfxSlider.value);
        // Moving the slider changes the music volume at once; Back then stores both volumes.
        s.audioPanel.musicSlider.value = 0.15f;
        Assert.Equal(0.15f, s.music.volume);
        s.audioPanel.CallBack();
        EngineLoop.Run(1f);
        Assert.Equal(0.15f, PlayerPrefs.GetFloat("MusicVolume"));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("SFXVolume"));
        Assert.True(s.optionsPanel.gameObject.activeSelf);
    }

    [Fact]
    public void ErasingAFileAsksThenEmptiesIt()
    {
        SaveData save = new SaveData(1);
        save.Day = 3;
        save.newFile = false;
        save.SaveGame();
        TitleScene s = Start();
        s.titlePanel.CallPlay();
        EngineLoop.Run(1f);
        // Slot 1's stored day 3 shows as "Day 3".
        Assert.Equal("Day 3", s.fileSelectPanel.fileTexts[1].text);

        s.fileSelectPanel.EraseFile(1);
        EngineLoop.Run(1f);
        // The warning names the file as 2, one more than its slot index.
        Assert.Contains("2", s.areYouSurePanel.warningText.text);
        s.areYouSurePanel.CallErase();
        EngineLoop.Run(1f);
        // Erase writes "Empty" back to the slot's key and returns to the file select.
        Assert.Equal("Empty", PlayerPrefs.GetString("SaveFile1"));
        Assert.True(s.fileSelectPanel.gameObject.activeSelf);
        Assert.Equal("Empty", s.fileSelectPanel.fileTexts[1].text);
    }

    [Fact]
    public void ChoosingAFileStartsTheGameWithIt()
    {
        TitleScene s = Start();
        List<string> loaded = new List<string>();
        // Registered before Play so every scene loaded from here on is recorded.
        SceneManager.sceneLoaded += (scene, mode) => loaded.Add(scene.name);
        s.titlePanel.CallPlay();
        EngineLoop.Run(1f);
        s.fileSelectPanel.SelectFile(2);
        EngineLoop.Run(1.5f);
        Assert.Equal(2, PlayerPrefs.GetInt("ActiveFile"));
        Assert.Equal(new[] { "MasterScene", "BedroomTime" }, loaded);
        // The title camera has been destroyed; Unity's == null holds for destroyed objects.
        Assert.True(s.titleCamera == null);
    }
}
