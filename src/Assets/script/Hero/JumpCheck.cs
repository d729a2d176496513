/*
 * Sends doJump up the hierarchy on touching Ground. After that first touch, it sends doJump again
 * on each physics step spent inside Ground while the hero's body is not rising.
 */
using UnityEngine;

public class JumpCheck : SparkBehaviour
{

    Rigidbody2D heroRigidBody;
    private bool needJump;
    void Start()
    {
        // The body is taken from this object's grandparent.
        heroRigidBody = cachedTransform.parent.parent.GetComponent<Rigidbody2D>();
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Ground")
        {
            SendMessageUpwards("doJump");
            needJump = true;
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (needJump && other.tag == "Ground")
        {
            if (heroRigidBody.velocity.y <= 0)
            {
                SendMessageUpwards("doJump");
            }
        }
    }
}
