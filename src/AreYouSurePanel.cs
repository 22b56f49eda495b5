/*
 * Confirmation panel for erasing a save slot. LoadData fills its labels from XML and records which
 * slot is active, and CallErase marks that slot empty before returning to the file select panel.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;
using DG.Tweening;

public class AreYouSurePanel : PanelBehavior
{
    public TextAsset areYouSureXML;
    public FileSelectPanel fileSelectPanel;
    public Text noText, yesText, warningText;
    /// <summary>
    /// Slot number read from PlayerPrefs in LoadData; CallErase uses it, so LoadData must run
    /// first.
    /// </summary>
    int mActiveFile;

    public override void LoadData()
    {
        AreYouSureData areYouSureData = new AreYouSureData();
        areYouSureData = areYouSureData.LoadAreYouSureData(areYouSureXML);

        mActiveFile = PlayerPrefs.GetInt("ActiveFile");
        // Shows the slot as one-based: ActiveFile 0 turns "#" into "1".
        areYouSureData.WarningText = areYouSureData.WarningText.Replace("#", (mActiveFile+1).ToString());

        warningText.text = areYouSureData.WarningText;
        noText.text = areYouSureData.NoText;
        yesText.text = areYouSureData.YesText;
    }

    public void CallBack()
    {
        CallClose(fileSelectPanel);
    }

    public void CallErase()
    {
        // Blanks the slot by writing the "Empty" string to key "SaveFile" plus the zero-based
        // slot, so slot 0 writes "SaveFile0".
        PlayerPrefs.SetString("SaveFile" + mActiveFile.ToString(), "Empty");
        CallBack();
    }

    public class AreYouSureData
    {
        public string WarningText;
        public string NoText;
        public string YesText;

        /// <summary>
        /// Returns a new deserialized object and does not fill the instance it is called on.
        /// </summary>
        public AreYouSureData LoadAreYouSureData(TextAsset ta)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AreYouSureData));
            StringReader reader = new StringReader(ta.text);
            AreYouSureData data = (AreYouSureData)serializer.Deserialize(reader);
            reader.Close();
            return data;
        }
    }
}
