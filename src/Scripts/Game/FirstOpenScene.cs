/*
 * Runs the first-launch scene: after three seconds it shows a skip menu that is wired to this
 * Animator and to PlayFinish, which ends the scene.
 */
using UnityEngine;
using System.Collections;

public class FirstOpenScene : SparkBehaviour
{
	public System.Action onFinish;

	public IEnumerator Start()
	{
		yield return new WaitForSeconds(3);
		SkipMenuLogic skip = SparkSingleton<UIManager>.Instance.popMenu<SkipMenuLogic>("SkipMenu", true);
		skip.Init(GetComponent<Animator>(), PlayFinish);
	}

	public void PlayBGM()
	{
		SparkSingleton<AudioManager>.Instance.PlayMusic(AudioManager.MusicType.Battle2);
	}
		
	public void PlayFinish()
	{
		SparkSingleton<AudioManager>.Instance.StopMusic();
		SparkSingleton<StoryManager>.Instance.SaveFirstOpenGame();

		if(onFinish != null)
		{
			onFinish();
		}
		
		// Removes the whole hierarchy under the root, not just this object.
		Destroy(cachedTransform.root.gameObject);
	}
}
