/*
 * Shows a red dot when some unlocked prop has not yet been marked as shown. The check runs each
 * time the object is enabled, after the manager refreshes temporary props.
 */
using UnityEngine;
using RalbeTia.Models;
using System.Linq;
using Spark;

public class RedIconProp : MonoBehaviour
{

    public UI2DSprite guideIcon;
    /// <summary>
    /// Category bases. ShowIcon probes each base plus offsets 0 to 4, for example 1010 through
    /// 1014.
    /// </summary>
    int[] _categoryIds = new int[] { 1010, 1020, 1030, 1040, 1050, 1060, 1070 };


    void OnEnable()
    {
        // Reset first, because ShowIcon only ever turns the dot on. If UserData is missing, the
        // dot stays hidden.
        guideIcon.enabled = false;

        if (UserData.Instance == null)
        {
            return;
        }
        SparkSingleton<RMDEMO_Manager>.Instance.CheckTmpProp();
        ShowIcon();
    }

    public void OnNewPropUnlock(SparkEvent e)
    {
        ShowIcon();
    }

    void ShowIcon()
    {
        for (int i = 0; i < _categoryIds.Length; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // SingleOrDefault gives null when the player has no prop with this id, and throws
                // if two props share it.
                PropData item = UserData.Instance.Props.SingleOrDefault(s => s.propCfg == _categoryIds[i] + j);
                if (item == null)
                {
                    continue;
                }
                // Either flag qualifies; the dot lights at the first such prop not yet in the
                // shown list.
                if (item.unlocked || item.expireUnlocked)
                {
                    if (RalbeTia.GameConfig.NewItemConfig.Instance.GetShowProps().Contains(item.propCfg) == false)
                    {
                        guideIcon.enabled = true;
                        return;
                    }
                }
            }
        }
    }
}
