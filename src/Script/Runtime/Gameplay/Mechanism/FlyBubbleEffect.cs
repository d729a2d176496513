/*
 * Holds a hero in a rising bubble. init takes the FlyBubble from ps[0], blocks items and pets,
 * switches off gravity and posts EVENT_ON_USE_BUBBLE; each physics step then sets the upward speed
 * to FLOAT_SPEED while keeping the horizontal speed. A debuff added to the owner, seen through the
 * "OnPropEffectAdd" notification, ends the bubble and posts EVENT_ON_BUBBLE_BREAK with the
 * attacker. Otherwise FullBreak ends it after DURATION seconds and posts
 * EVENT_ON_BUBBLE_FULL_BREAK. Removal restores gravity and the flags and breaks the bubble object.
 */
using UnityEngine;

// 气泡: 角色被海螺吐出的气泡 (FlyBubble) 包住, 往上飘一段时间.
// 被减益效果打中时气泡破掉 (打破的人记一次), 飘满时间自己破掉.
public class FlyBubbleEffect : PropEffect {
	public static string EVENT_ON_USE_BUBBLE = "onUseBubble";
	public static string EVENT_ON_BUBBLE_BREAK = "onBubbleBreak";
	public static string EVENT_ON_BUBBLE_FULL_BREAK = "onBubbleFullBreak";

	const float DURATION = 3.0f;
	const float FLOAT_SPEED = 2.0f;

	Hero owner;
	FlyBubble bubble;

	public override void init(params object[] ps) {
		bubble = (FlyBubble)ps[0];
		owner = GetComponent<Hero>();

		owner.CanUseItem = false;
		owner.CanMountPet = false;
		owner.cachedRigidBody2D.gravityScale = 0.0f;

		// The registered name matches the handler method OnPropEffectAdd below, so renaming either
		// one breaks the link; NotificationCenter drops this observer once the component is
		// destroyed.
		NotificationCenter.DefaultCenter().AddObserver(this, "OnPropEffectAdd");
		Invoke("FullBreak", DURATION);

		SparkNotificationExtension.PostEvent(this, EVENT_ON_USE_BUBBLE, EVENT_ON_USE_BUBBLE, owner);
	}

	void FixedUpdate() {
		if (owner == null || removed) {
			return;
		}
		owner.cachedRigidBody2D.velocity = new Vector2(owner.cachedRigidBody2D.velocity.x, FLOAT_SPEED);
	}

	void OnPropEffectAdd(Notification e) {
		EvtPropEffectAddData data = (EvtPropEffectAddData)e.data;
		// The notification is posted for every hero, so it is ignored unless the sender is this
		// owner, the new effect is a debuff, and the bubble has not already been removed.
		if (removed || (Hero)e.sender != owner || data.addEffect.EffectType != PropEffectType.Debuff) {
			return;
		}
		// A debuff with no attacking hero still ends the bubble but posts no break event.
		if (data.attackSt.owner != null) {
			SparkNotificationExtension.PostEvent(this, EVENT_ON_BUBBLE_BREAK, EVENT_ON_BUBBLE_BREAK, data.attackSt.owner);
		}
		DestroyMe();
	}

	void FullBreak() {
		SparkNotificationExtension.PostEvent(this, EVENT_ON_BUBBLE_FULL_BREAK, EVENT_ON_BUBBLE_FULL_BREAK, owner);
		DestroyMe();
	}

	protected override void onRemoveEffect() {
		if (owner == null) {
			return;
		}
		owner.CanUseItem = true;
		owner.CanMountPet = true;
		// Gravity returns to the hero's InitGravityScale, not to whatever value it had when the
		// bubble started.
		owner.cachedRigidBody2D.gravityScale = owner.InitGravityScale;
		if (bubble != null) {
			bubble.BubbleBreak();
		}
	}

	public override PropEffectType EffectType {
		get {
			return PropEffectType.Buff;
		}
	}

	public override bool canApplyWith(PropEffect otherEffect) {
		if (otherEffect is FinishEffect) {
			return false;
		}
		return true;
	}

	public override bool canStackWith(PropEffect otherEffect) {
		if (otherEffect is FlyBubbleEffect) {
			return false;
		}
		return true;
	}
}
