using UnityEngine;
using System.Collections;

// The story board of the old newbie guide: plays the story the guide mask shows. Its intro runs for a frame, then
// the story pauses (IntroPausing) until the player clicks it through.
public class StoryBoardManager : MonoBehaviour
{
	private static StoryBoardManager instance;

	public static StoryBoardManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("StoryBoardManager").AddComponent<StoryBoardManager>();
			}
			return instance;
		}
	}

	public bool IntroPausing { get; private set; }

	public string CurrentStory { get; private set; }

	public void PlayStory(string _storyTag)
	{
		StopAllCoroutines();
		CurrentStory = _storyTag;
		IntroPausing = false;
		StartCoroutine(PlayIntro());
	}

	public void EndStory()
	{
		StopAllCoroutines();
		CurrentStory = null;
		IntroPausing = false;
	}

	IEnumerator PlayIntro()
	{
		yield return null;
		IntroPausing = true;
	}
}
