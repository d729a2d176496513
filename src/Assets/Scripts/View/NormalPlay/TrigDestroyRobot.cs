/*
 * Destroys the game object of any Robot that enters this trigger and ignores all other colliders.
 */
using UnityEngine;

public class TrigDestroyRobot : SparkBehaviour
{

    void OnTriggerEnter2D(Collider2D other)
    {
        Robot robot = other.GetComponent<Robot>();
        if(robot==null)
        {
            return;
        }
        Destroy(robot.cachedGameObject);

    }
}
