/*
 * On Awake, reports guideIdToMarkFinish as finished through URRestClient if GuideManager2 still
 * lists it as unreported. The id is then removed from that list, so later markers for the same id
 * send nothing.
 */
using UnityEngine;
using RalbeTia.Models;

public class GuideCompleteMarker : MonoBehaviour 
{
	public int guideIdToMarkFinish;

	public void Awake()
	{
        UserData data = RalbeTia.Models.UserData.Instance;
        if( SparkSingleton<GuideManager2>.Instance.UnreportedGuides.Contains(guideIdToMarkFinish))
        {
            SparkSingleton<URRestClient>.Instance.MarkGuideFinished(guideIdToMarkFinish);
            SparkSingleton<GuideManager2>.Instance.UnreportedGuides.Remove(guideIdToMarkFinish);
		}
	}
}
