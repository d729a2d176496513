/*
 * Start of a slide track. When an eligible Player or AI hero enters, it adds a motorised
 * SliderJoint2D to its own object, connects it to the hero's body, angles it toward the SliderEnd
 * and registers the hero with that end. A cloned seat goes on the hero's ShieldHolder and is
 * handed, with the joint, to a SlideTrackEffect. SpeedUp then raises the motor speed every frame
 * until the joint is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using SparkGen = Spark;
using UnityEngine;

public class SliderBegin : SparkBehaviour
{
    public SliderEnd sliderEnd;

    public SliderSeat Seat;

    float angle;

    public float StartSpeed = 12;

    public static object EVENT_ON_SLIDER = new object();

    void Start()
    {
        Vector3 deltaPos = sliderEnd.cachedTransform.position - cachedTransform.position;
        // Example: an end 4 units right and 3 units below gives Atan2(-3, 4), about -36.9 degrees.
        angle = Mathf.Atan2(deltaPos.y, deltaPos.x) * Mathf.Rad2Deg;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Hero hero = other.GetComponent<Hero>();
        if (hero != null)
        {
            if (CanGetOnSlider(hero))
            {
                AddSlideJoint(hero);
                sliderEnd.OnHeroReachBegin(hero);

                this.PostEvent(EVENT_ON_SLIDER, "onUseSlider", hero);
            }
        }
    }

    void AddSlideJoint(Hero hero)
    {
        // A new joint is added for each hero that gets on.
        var joint = cachedGameObject.AddComponent<SliderJoint2D>();
        // Turning off the auto angle makes the joint use the fixed angle worked out in Start.
        joint.autoConfigureAngle = false;
        joint.angle = angle;
        joint.useMotor = true;
        joint.motor = new JointMotor2D() { motorSpeed = StartSpeed, maxMotorTorque = 10000 };
        joint.connectedBody = hero.cachedRigidBody2D;

        // If the seat clone or the effect setup throws, the joint is removed, so the hero is not
        // left attached.
        try
        {
            var seat = Seat.cachedGameObject.Clone();
            seat.transform.SetParent(hero.currentView.ShieldHolder);
            seat.transform.localPosition = Vector3.zero;

            SlideTrackEffect slide = hero.setPropEffect("SlideTrackEffect", new object[] { joint, seat.GetComponent<SliderSeat>() }) as SlideTrackEffect;


            StartCoroutine(SpeedUp(joint));
        }
        catch
        {
            SparkGen.SparkLog.LogError("set SlideTrackEffect,destroy joint");
            Destroy(joint);
        }
    }

    IEnumerator SpeedUp(SliderJoint2D joint)
    {
        float speed = StartSpeed;
        JointMotor2D motor = new JointMotor2D();
        // The loop ends once the joint is destroyed, which Unity's null check reports.
        while (joint != null)
        {
            // Example: from the default 12, the speed reaches 15 after 60 frames.
            speed += 0.05f;
            motor.motorSpeed = speed;
            motor.maxMotorTorque = 10000;
            joint.motor = motor;
            yield return null;
        };
    }

    bool CanGetOnSlider(Hero hero)
    {
        if (!(hero is Player) && !(hero is AI))
        {
            return false;
        }
        if (hero.mounting)
        {
            return false;
        }
        if (hero.GetComponent<DebuffEffect>() != null)
        {
            return false;
        }
        if (hero.GetComponent<FlyBubbleEffect>() != null)
        {
            return false;
        }

        return true;
    }
}
