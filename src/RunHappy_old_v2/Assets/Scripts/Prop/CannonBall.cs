/*
 * Leaves the cannonball behind when its hero gets off. DeattachFromHero acts only on its first
 * call: it clears AttachHero, unparents the ball while keeping its world position, plays "break"
 * if a child Animator exists, and calls DestroyObject after one second.
 */
using UnityEngine;

// 角色坐着的炮弹 (SitOnCannonEffect 放在 ShieldHolder 上): 角色下来时炮弹留在原地, 破掉后消失
public class CannonBall : SparkBehaviour
{
	private const float DISAPPEAR_TIME=1f;

	public Hero AttachHero{get;set;}

	private bool deattached=false;

	public void DeattachFromHero(){
		if(deattached){
			return;
		}
		deattached=true;
		AttachHero=null;
		cachedTransform.SetParent(null,true);
		Animator animator=GetComponentInChildren<Animator>();
		if(animator!=null){
			animator.Play("break");
		}
		Invoke("DestroyObject",DISAPPEAR_TIME);
	}
}
