/*
 * Fills the title menu's Play, Options and Quit labels from an XML text asset, which the nested
 * data class deserializes. The Play and Options handlers pass the file-select or options panel to
 * CallClose. Quit fades the foreground image in and then exits.
 */
using DG.Tweening;
using Rewired;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class TitleScreenPanel : PanelBehavior
{
    public TextAsset titleScreenXml;

    public Text playText;
    public Text optionsText;
    public Text quitText;

    public PanelBehavior fileSelectPanel;
    public PanelBehavior optionsPanel;

    public Image faderPanelFG;

    public override void LoadData()
    {
        TitleScreenPanelData titleScreenPanelData = new TitleScreenPanelData();
        // The instance from the line above serves only to call the loader, whose returned object
        // replaces it.
        titleScreenPanelData = titleScreenPanelData.LoadTitleScreenPanelData(titleScreenXml);
        playText.text = titleScreenPanelData.PlayText;
        optionsText.text = titleScreenPanelData.OptionsText;
        quitText.text = titleScreenPanelData.QuitText;
    }

    public void CallPlay()
    {
        CallClose(fileSelectPanel);
    }

    public void CallOptions()
    {
        CallClose(optionsPanel);
    }

    public void CallQuit()
    {
        // Quitting waits in OnComplete until the one-second fade to full opacity ends, while
        // CallClose below runs at once.
        faderPanelFG.DOFade(1f, 1f).OnComplete(() => Application.Quit());
        CallClose();
    }

    public class TitleScreenPanelData
    {
        public string PlayText;
        public string OptionsText;
        public string QuitText;

        public TitleScreenPanelData LoadTitleScreenPanelData(TextAsset ta)
        {
            // The XML needs a TitleScreenPanelData root element with child elements named after
            // the public fields.
            XmlSerializer serializer = new XmlSerializer(typeof(TitleScreenPanelData));
            StringReader reader = new StringReader(ta.text);
            TitleScreenPanelData ret = (TitleScreenPanelData)serializer.Deserialize(reader);
            reader.Close();

            return ret;
        }

    }
}
