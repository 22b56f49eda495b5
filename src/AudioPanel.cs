/*
 * Audio options panel. Labels come from XML, and the sliders start from the live music volume and
 * the stored SFX volume. Slider changes are sent to AudioController right away, and both values
 * are written to PlayerPrefs only when the player backs out. Select and deselect handlers tween a
 * border color and a slight scale to highlight the focused bar.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using DG.Tweening;

public class AudioPanel : PanelBehavior
{
    public TextAsset audioPanelXML;
    public Text audioTitleText, sfxText, musicText, backText;
    public Slider musicSlider;
    public Slider sfxSlider;
    public Text musicValue, sfxValue;
    public PanelBehavior optionsPanel;
    public Image musicBorder;
    public RectTransform musicPanel;
    public Image sfxBorder;
    public RectTransform sfxPanel;

    public override void LoadData()
    {
        AudioPanelData audioPanelData = LoadAudioPanelData(audioPanelXML);
        audioTitleText.text = audioPanelData.AudioTitle;
        sfxText.text = audioPanelData.SFXText;
        musicText.text = audioPanelData.MusicText;
        backText.text = audioPanelData.BackText;
    }

    public AudioPanelData LoadAudioPanelData(TextAsset ta)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(AudioPanelData));
        StringReader reader = new StringReader(ta.text);
        AudioPanelData data = (AudioPanelData)serializer.Deserialize(reader);
        reader.Close();
        return data;
    }

    /// <summary>
    /// Sets the sliders before the panel shows; if this triggers the change handlers, those push
    /// the same values back.
    /// </summary>
    public override void OnStartOpen()
    {
        base.OnStartOpen();
        musicSlider.value = AudioController.instance.GetMusicVolume();
        // Falls back to full volume, 1, when no SFX value has been saved.
        sfxSlider.value = PlayerPrefs.GetFloat("SFXVolume", 1f);
    }


    public void UpdateMusicValue()
    {
        // The displayed music figure is five times the slider value, so 0.2 shows as 100% with no
        // decimals, while the raw value goes to the controller.
        musicValue.text = (musicSlider.value*5).ToString("p0");
        AudioController.instance.SetMusicVolume(musicSlider.value);
    }

    public void UpdateSFXValue()
    {
        sfxValue.text = sfxSlider.value.ToString("p0");
        AudioController.instance.SetSFXVolume(sfxSlider.value);
        // Plays a sample sound on each change so the player hears the new level.
        AudioController.instance.PlaySound("DialoguePop");
    }

    /// <summary>
    /// Saving happens only here, so leaving the panel by another route keeps the volumes in effect
    /// without storing them.
    /// </summary>
    public void CallBack()
    {
        PlayerPrefs.SetFloat("MusicVolume", musicSlider.value);
        PlayerPrefs.SetFloat("SFXVolume", sfxSlider.value);
        CallClose(optionsPanel);
    }

    public void SelectMusicBar()
    {
        SelectPanel(musicBorder, musicPanel);
    }

    public void DeselectMusicBar()
    {
        DeselectPanel(musicBorder, musicPanel);
    }
    public void SelectSFXBar()
    {
        SelectPanel(sfxBorder, sfxPanel);
    }

    public void DeselectSFXBar()
    {
        DeselectPanel(sfxBorder, sfxPanel);
    }

    /// <summary>
    /// Kills running tweens on both targets first, so a quick select then deselect doesn't leave
    /// two tweens fighting.
    /// </summary>
    void SelectPanel(Image border, RectTransform rect)
    {
        border.DOKill();
        rect.DOKill();
        border.DOColor(Color.yellow, 0.2f);
        rect.DOScale(1.02f, 0.2f);
    }

    void DeselectPanel(Image border, RectTransform rect)
    {
        border.DOKill();
        rect.DOKill();
        border.DOColor(Color.black, 0.2f);
        rect.DOScale(1.0f, 0.2f);
    }

    public class AudioPanelData
    {
        public string AudioTitle;
        public string SFXText;
        public string MusicText;
        public string BackText;
    }

}
