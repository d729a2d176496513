/*
 * Each frame sets this object's x so it follows a circular arc, based on its vertical distance
 * from mZeroPos. The radius is the horizontal distance from mZeroPos to mCenterPoint, fixed at
 * Start.
 */
using UnityEngine;
using Spark;

public class UIHorizontalMoveByPos : SparkBehaviour
{
    public Transform mZeroPos;
    public Transform mCenterPoint;

    private float Radius;
    private Vector3 newPos;

    void Start()
    {
        Radius = Mathf.Abs(mCenterPoint.position.x - mZeroPos.position.x);
    }

    void Update()
    {
        newPos = cachedTransform.position;

        float distance = Mathf.Abs(cachedTransform.position.y - mZeroPos.position.y);

        // At or beyond the radius, x is left unchanged.
        if (distance >= Radius)
        {
            return;
        }

        // With radius 5 and vertical distance 3, newX is 4 and disX is 1, so the object sits 1
        // unit from mZeroPos toward mCenterPoint's side.
        float newX = Mathf.Sqrt(Radius * Radius - distance * distance);
        float disX = Radius - newX;
        if (mCenterPoint.position.x < mZeroPos.position.x)
        {
            newPos.x = mZeroPos.position.x - disX;
        }
        else
        {
            newPos.x = mZeroPos.position.x + disX;
        }
        cachedTransform.position = newPos;
    }
}
