using UnityEngine;

/// <summary>
/// Class contains various math functions such as determining closest points on a line, etc.
/// </summary>
/// \addtogroup Vk_Utilities
/// @{
public class MathFcns
{
    
    /// <summary>
    /// Closest point on a line and how far along it is.
    /// </summary>
    /// <returns>The closet point on a line.</returns>
    /// <param name="leftPoint">Left point.</param>
    /// <param name="rightPoint">Right point.</param>
    /// <param name="searchPt">Search point.</param>
    /// <param name="outClosestPoint">Out closest point.</param>
    public static float GetClosestPointOnALine(Vector3 leftPoint, Vector3 rightPoint, Vector3 searchPt, ref Vector3 outClosestPoint)
    {
        Vector3 v = rightPoint - leftPoint;
        Vector3 w = searchPt - leftPoint;

        float c1 = Vector3.Dot(v, v);
        float c2 = Vector3.Dot(w, v);

        // A zero-length segment makes c1 zero, so b falls back to 0 rather than dividing by zero,
        // and the closest point is leftPoint.
        float b = c1 > 0.0f ? c2 / c1 : 0.0f;
        // Clamping keeps the result on the segment. For example, with left (0,0,0), right (10,0,0)
        // and search (15,2,0), b = 150/100 = 1.5, which clamps to 1, giving (10,0,0).
        b = Mathf.Clamp(b, 0, 1);

        Vector3 pointOnALine = leftPoint;
        v *= b;
        pointOnALine += v;

        outClosestPoint = pointOnALine;

        // The return value is the fraction along the segment, from 0 to 1, not a distance.
        return (b);
    }

    /// <summary>
    /// Closest point on a line and how far along it is.
    /// </summary>
    /// <returns>The closet point on a line.</returns>
    /// <param name="leftPoint">Left point.</param>
    /// <param name="rightPoint">Right point.</param>
    /// <param name="searchPt">Search point.</param>
    public static float GetClosestPointOnALine(Vector3 leftPoint, Vector3 rightPoint, Vector3 searchPt)
    {
        Vector3 v = rightPoint - leftPoint;
        Vector3 w = searchPt - leftPoint;

        float c1 = Vector3.Dot(v, v);
        float c2 = Vector3.Dot(w, v);

        float b = c1 > 0.0f ? c2 / c1 : 0.0f;
        b = Mathf.Clamp(b, 0, 1);

        return (b);
    }

    /// <summary>
    /// Calculates the distance between two Vector3 points without square rooting the result
    /// </summary>
    /// <returns>The distance.</returns>
    /// <param name="lhs">First Vector3 point.</param>
    /// <param name="rhs">Now the 2nd Vector3 point</param>
    public static float CalculateDistanceNoSqrt(Vector3 lhs, Vector3 rhs)
    {
        float xR = (lhs.x - rhs.x);
        float yR = (lhs.y - rhs.y);
        float zR = (rhs.z - lhs.z);

        // This is the squared distance, so compare it against squared thresholds. For example,
        // deltas (3,4,0) give 25.
        return (xR * xR + zR * zR + yR * yR);
    }

    /// <summary>
    /// Calculates the distance from the x, y and z deltas without doing the sqrting the result
    /// </summary>
    /// <returns>The distance.</returns>
    /// <param name="deltax">The change of x.</param>
    /// <param name="deltay">The change of y.</param>
    /// <param name="deltaz">Delta z.</param>
    public static float CalculateDistanceNoSqrt(float deltax, float deltay, float deltaz)
    {
        return (deltax * deltax + deltaz * deltaz + deltay * deltay);
    }

    /// <summary>
    /// Gets the rotation needed to have an object face towards a certain point.
    /// </summary>
    /// <param name="fromPoint">From point to the point to look towards.</param>
    /// <param name="toPoint">To point to look towards.</param>
    /// <param name="upVector">Up vector.</param>
    /// <param name="outQuat">Out rotation modified in place.</param>
    public static void GetRotationTowardPoint(Vector3 fromPoint, Vector3 toPoint, Vector3 upVector, ref Quaternion outQuat)
    {
        Vector3 forward = toPoint - fromPoint;
        outQuat = Quaternion.LookRotation(forward, upVector);
    }

    /// <summary>
    /// Cycles a value from 0.0 up to some maximum and then back to 0.0 i.e. [0 - cycleBy]
    /// </summary>
    /// <param name="val">Value.</param>
    /// <param name="cycleBy">Cycle by value.</param>
    public static void Cycle(ref float val, float cycleBy)
    {
        // Values below cycleBy, including negatives, are left unchanged. A value equal to cycleBy
        // wraps to 0.
        if (val >= cycleBy)
        {
            int whole = (int)(val / cycleBy);
            // For example, val 7.5 with cycleBy 2 gives whole = 3, so val becomes 1.5.
            val -= (whole * cycleBy);
        }
    }
}
/// @}
