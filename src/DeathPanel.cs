/*
 * Game-over panel. It fills the title, restart and quit labels and a death message chosen by index
 * from XML, with a title for each of three variants. It also restarts the current room through
 * EnvironmentController or hands off to the panel for restarting elsewhere.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class DeathPanel : PanelBehavior
{
    public Text youDiedText;
    public Text deathMessage;
    public Text restartCurrentText, restartOtherText, restartBedroomText, quitToMenuText;
    public TextAsset deathXML;
    public RestartFromOtherPanel restartPanel;

    void Start()
    {

    }

    public void ShowDeath()
    {
    }

    /// <summary>
    /// Each Set method reloads and parses the XML on every call.
    /// </summary>
    public void SetLilyDeath(int x)
    {
        DeathMessages deathMessages = DeathMessages.LoadDeathMessage(deathXML);
        youDiedText.text = deathMessages.LilyText;
        restartCurrentText.text = deathMessages.RestartCurrentText;
        quitToMenuText.text = deathMessages.QuitText;
        foreach (DeathMessage M in deathMessages.Messages)
        {
            // A later entry with the same index overwrites an earlier one; with no match the
            // message keeps whatever text it had before.
            if (M.DeathIndex == x)
            {
                deathMessage.text = M.Message;
            }
        }
    }

    public void SetBillyDeath(int x)
    {
        DeathMessages deathMessages = DeathMessages.LoadDeathMessage(deathXML);
        youDiedText.text = deathMessages.BillyText;
        restartCurrentText.text = deathMessages.RestartCurrentText;
        quitToMenuText.text = deathMessages.QuitText;
        foreach (DeathMessage M in deathMessages.Messages)
        {
            if (M.DeathIndex == x)
            {
                deathMessage.text = M.Message;
            }
        }
    }

    /// <summary>
    /// Same as the other two, but with the generic title and the death sound.
    /// </summary>
    public void SetDeathMessage(int x)
    {
        DeathMessages deathMessages = DeathMessages.LoadDeathMessage(deathXML);
        youDiedText.text = deathMessages.TitleText;
        restartCurrentText.text = deathMessages.RestartCurrentText;
        quitToMenuText.text = deathMessages.QuitText;
        foreach (DeathMessage M in deathMessages.Messages)
        {
            if (M.DeathIndex == x)
            {
                deathMessage.text = M.Message;
            }
        }
        AudioController.instance.PlaySound("DeathTone");
    }


    public void RestartCurrentArea()
    {
        TimeOfDay time = FindObjectOfType<WorldEventManager>().time;
        // At EndTime the room is reset to SupportTime instead of the current time.
        if (time != TimeOfDay.EndTime)
        {
            EnvironmentController.Instance.ResetRoom(FindObjectOfType<WorldEventManager>().time);
            // Interaction is switched off only in the normal restart branch, before the panel
            // closes.
            mCanvasGroup.interactable = false;
        }
        else
        {
            EnvironmentController.Instance.ResetRoom(TimeOfDay.SupportTime);
        }
        CallClose();
    }

    public void OpenRestartOtherArea()
    {
        CallClose(restartPanel);
    }

    public void RestartFromBedroom()
    {
    }

    /// <summary>
    /// Maps a death index to its message text.
    /// </summary>
    public class DeathMessage
    {
        public int DeathIndex;
        public string Message;
    }

    [System.Serializable]
    public class DeathMessages
    {
        public string TitleText;
        public string LilyText, BillyText;
        public string RestartCurrentText, RestartOtherText, RestartFromBedroomText;
        public string QuitText;
        public List<DeathMessage> Messages;
        /// <summary>
        /// Starts with an empty list so Messages is never null on a new object.
        /// </summary>
        public DeathMessages()
        {
            Messages = new List<DeathMessage>();
        }

        public static DeathMessages LoadDeathMessage(TextAsset ta)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(DeathMessages));
            StringReader reader = new StringReader(ta.text);
            DeathMessages data = (DeathMessages)serializer.Deserialize(reader);
            reader.Close();
            return data;
        }
    }
}
