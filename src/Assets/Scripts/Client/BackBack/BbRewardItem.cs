/*
 * Returns the first sprite in all whose name matches exactly, or null if none does.
 */
using UnityEngine;

public class RewardItem : MonoBehaviour {
	public Sprite[] all;
	public Sprite GetSprite(string name)
	{
		for (int i=0;i<all.Length;i++) {
			if (all[i].name==name) {
				return all[i];
			}
		}
		return null;
	}
}
