/*
 * Plain value structs with no behavior: a path plane holding a center, paired rotations, two radii
 * and two progress values, wrapped together with an int index.
 */
using UnityEngine;

public struct MovementPathData
{
    public MovementPathPlane pathPlane;
    public int indexToLeftPathPlane;
}

public struct MovementPathPlane
{
    public Vector3 planeCenter;
    public Quaternion localToWorldRotation;
    public Quaternion worldToLocalRotation;
    public float radiusX;
    public float radiusY;
    public float percentage;
    public float distanceOnPath;
}
