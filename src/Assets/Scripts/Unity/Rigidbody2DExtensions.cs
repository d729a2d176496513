using UnityEngine;

public static class Rigidbody2DExtensions
{
    /// <summary>
    /// Gives the body a push at once (an impulse: velocity changes by impulse / mass).
    /// </summary>
    public static void ApplyImpulse(this Rigidbody2D body, Vector2 impulse)
    {
        body.AddForce(impulse, ForceMode2D.Impulse);
    }
}
