using UnityEngine;
using System.Collections;

// The waits of the old newbie guide: a story step starts when the guide mask shows a story and finishes when the
// player clicks it through.
public class WaitSetps : MonoBehaviour
{
	private static WaitSetps instance;

	public static WaitSetps Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("WaitSetps").AddComponent<WaitSetps>();
			}
			return instance;
		}
	}

	private bool storyStepFinished = true;

	public void StartStoryStep()
	{
		storyStepFinished = false;
	}

	public void FinishStoryStep()
	{
		storyStepFinished = true;
	}

	public IEnumerator WaitStoryStepFinish()
	{
		while (!storyStepFinished)
		{
			yield return null;
		}
	}
}
