/*
 * Assignments list panel that scrolls its content so the selected entry stays in view, and
 * restores the player when it closes. Nested classes describe assignment data read from XML, each
 * with flags and a fail time.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Xml.Serialization;
using DG.Tweening;

public class AssignmentsPanel : PanelBehavior
{
    public RectTransform content;
    int mPrevIndex;

    public override void LoadData()
    {

    }
    public override void OnCompleteOpen()
    {
        base.OnCompleteOpen();
        // Scrolls once the opening tween has finished, so the entry selected at that point is in
        // view.
        UpdateViewport();
    }
    public override void OnStartClose()
    {
        base.OnStartClose();
        // Closing hides the shared background and hands control back to the player.
        FindObjectOfType<UIController>().HideBackgroundPanel();
        FindObjectOfType<PlayerController>().RestorePlayerState();
    }

    public void UpdateViewport()
    {
        // Stops any scroll still running so quick selection changes don't stack moves.
        content.DOKill();
        // Needs a currently selected object; its position among its siblings picks the scroll
        // offset.
        mPrevIndex = EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex();
        // Each row is 149 units tall, so sibling index 3 moves content to y 447 over a quarter
        // second.
        content.DOLocalMoveY(mPrevIndex * 149, 0.25f);
    }

    public class AssignmentsPanelData
    {
        public string AssignmentsTitle;

        public List<Assignment> AssignmentsList;

        public AssignmentsPanelData LoadAssignmentsPanelData(TextAsset ta)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(AssignmentsPanelData));
            StringReader reader = new StringReader(ta.text);
            AssignmentsPanelData data = (AssignmentsPanelData)serializer.Deserialize(reader);
            reader.Close();
            return data;
        }
    }
    public class Assignment
    {
        public string NPC;
        public string AssignmentText;
        public Flag StartFlag;
        public Flag CompleteFlag;
        public Flag FailFlag;
        public TimeOfDay FailTime;
        public AssignmentStatus assignmentStatus;
    }
    public enum AssignmentStatus
    {
        Active, Passed, Failed
    }
}
