/*
 * Flight mode added to a hero. Start zeroes gravity and OnDestroy restores the hero's initial
 * gravity and cancels vertical speed, and a Player gets add and remove notifications. While
 * dragging, DoDragHero sets velocity from the vertical touch offset. When not dragging,
 * FixedUpdate eases velocity toward level forward flight at maxXSpeed. AI heroes bob up and down
 * through AIControl, and DisableAutoClimb can pin them to moving down for a given time.
 */
using SparkGen = Spark;
using UnityEngine;

public class FlyControl : SparkBehaviour {

	Hero owner;

	bool isDraging;
	float maxYSpeed = 5.0f;
	float maxXSpeed = 15.0f;
    int AIMoveDirection = 1;
    bool autoClimb = true;

	void Start() {
        owner = GetComponent<Hero>();
		owner.cachedRigidBody2D.gravityScale = 0.0f;

        if (owner is Player)
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnFlyControlAdd]);
    }

    void OnDestroy()
    {
        owner.cachedRigidBody2D.gravityScale = owner.InitGravityScale;
        owner.cachedRigidBody2D.velocity = new Vector2(owner.cachedRigidBody2D.velocity.x, 0.0f);

        if (owner is Player)
            this.postNotification(ClientBattleManager.Evt2String[EvtType.OnFlyControlRemoved]);
    }

	public void DoDragHero(Vector2 touchScreenPos, Vector2 heroScreenPos) {
		float distanceY = touchScreenPos.y - heroScreenPos.y;
		isDraging = true;
		// Example: a touch 30 pixels above the hero gives 3 units up; 80 pixels gives 8, which is
		// clamped to 5.
		float Yspeed = 0.1f * distanceY;
		Yspeed = Mathf.Clamp(Yspeed, -maxYSpeed, maxYSpeed);
		float Xspeed = owner.Climbing ? 0.0f : maxXSpeed;
		
		// A hero that is not already moving right keeps zero horizontal speed.
		if (owner.cachedRigidBody2D.velocity.x < 0.1) {
			Xspeed = 0.0f;
		}
		owner.cachedRigidBody2D.velocity = new Vector2(Xspeed, Yspeed);

	}

	public void FinishDragHero() {
		isDraging = false;
	}

	void FixedUpdate() {
		
		if(!isDraging) {
			Vector2 finalVelocity = new Vector3(maxXSpeed, 0.0f);
			// Lerp by fixedDeltaTime closes only a small part of the gap each step, so the return
			// to level flight is gradual.
			owner.cachedRigidBody2D.velocity = Vector2.Lerp(owner.cachedRigidBody2D.velocity, finalVelocity, Time.fixedDeltaTime);
		}
		
		if (owner is AI) {
			AIControl();
		}
	}

	void AIControl() {
		// Steering only applies while speed is at most 4 (maxYSpeed minus one); faster heroes are
		// left alone.
		if (owner.cachedRigidBody2D.velocity.magnitude > maxYSpeed - 1.0f) {
			return;
		}
		float Xspeed = owner.Climbing ?  0.0f : maxXSpeed;
		if (owner.cachedRigidBody2D.velocity.x < 0.1) {
			Xspeed = 0.0f;
		}
		float Yspeed = AIMoveDirection * maxYSpeed;

		// While autoClimb holds, the direction flips every fifth frame.
		if (Time.frameCount % 5 == 0 && autoClimb) {
            AIMoveDirection = -AIMoveDirection;
		}
        
		owner.cachedRigidBody2D.velocity = new Vector2(Xspeed, Yspeed);
	}

    public void DisableAutoClimb(float time) {
        autoClimb = false;
        AIMoveDirection = -1;
        // Cancelling first makes repeated calls restart the timer rather than stack.
        CancelInvoke("enableAutoJump");
        Invoke("enableAutoJump", time);
    }

    void enableAutoJump() {
        autoClimb = true;
    }
}
