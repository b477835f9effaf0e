using System.IO;
using UnityEngine;
using Xunit;

public class PathTests
{
    // Writes a straight path along z: one plane per (z, radiusX), radiusY 1, rotations left unset.
    static TextAsset WritePath(params float[] zAndRadius)
    {
        MovementPath path = new MovementPath();
        path.numPathPoints = zAndRadius.Length / 2;
        path.pathPoints = new MovementPathData[path.numPathPoints];
        for (int i = 0; i < path.numPathPoints; i++)
        {
            path.pathPoints[i].pathPlane.planeCenter = new Vector3(0, 0, zAndRadius[2 * i]);
            path.pathPoints[i].pathPlane.radiusX = zAndRadius[2 * i + 1];
            path.pathPoints[i].pathPlane.radiusY = 1;
        }
        MemoryStream stream = new MemoryStream();
        path.Write(new BinaryWriter(stream));
        return new TextAsset(stream.ToArray());
    }

    [Fact]
    public void CombinedPathsAreJoinedMeasuredAndClamped()
    {
        // A: z 0 -> 10; B: z 0 -> 6 moved by 10, so it starts where A ends. Joined: z 0, 10, 16.
        byte[] combined = LevelPathManager.CombinePaths(
            new[] { WritePath(0, 2, 10, 2), WritePath(0, 2, 6, 4) },
            new[] { Vector3.zero, new Vector3(0, 0, 10) });
        LevelPathManager manager = new LevelPathManager(combined, 2.0f, false);

        Assert.Equal(3, manager.levelPath.numPathPoints);
        Assert.Equal(16f, manager.GetTotalPathLength(), 4);

        // 13 along the path: halfway between the planes at z 10 and z 16.
        MovementPathData plane = new MovementPathData();
        manager.CalculatePathPlaneAtDistance(ref plane, 13f, 0);
        Assert.Equal(1, plane.indexToLeftPathPlane);
        Assert.Equal(new Vector3(0, 0, 13), plane.pathPlane.planeCenter);
        Assert.Equal(3f, plane.pathPlane.radiusX, 4);      // between 2 and 4
        Assert.Equal(2f, plane.pathPlane.radiusY, 4);      // 1 scaled by 2
        Assert.Equal(0.8125f, plane.pathPlane.percentage, 4); // between 10/16 and 16/16

        // A point outside the plane's rectangle is pulled back onto its edge.
        Vector3 pos = new Vector3(5, -7, 13);
        Quaternion towards = Quaternion.identity;
        Assert.True(LevelPathManager.ClampPositionToPathSquare(plane, ref pos, ref towards, 1f, 1f));
        Assert.Equal(new Vector3(3, -2, 13), pos);
    }
}
