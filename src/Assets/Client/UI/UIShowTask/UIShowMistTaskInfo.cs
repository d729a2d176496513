/*
 * Shows one quest's icon, name and description, with the given value formatted into the
 * description.
 */
using UnityEngine;
using RalbeTia.GameConfig;

public class UIShowMistTaskInfo : SparkBehaviour
{
    public UI2DSprite taskIcon;
    public UILabel taskDes;
    public UILabel taskName;
    public void ShowTask(int taskId, int taskValue)
    {
        try
        {
            // The quest table is looked up by the id as a string, and the icon by the quest's ani
            // field.
            OneQuest quest = Quest4stage.Instance[taskId.ToString()];
            taskIcon.sprite2D = SparkSingleton<PreLoadManager>.Instance.GetTaskIcon(quest.ani);
            // taskValue fills the {0} placeholder in the quest's description format.
            taskDes.text = string.Format(quest.description,taskValue);
            taskName.text = quest.display;
        }
        catch
        {
        }
    }
}
