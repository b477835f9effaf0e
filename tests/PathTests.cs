using System.IO;
using UnityEngine;
using Xunit;

public class PathTests
{
    // Writes a straight path along z: one plane per (z, radiusX), radiusY 1, rotations left unset.
    static TextAsset WritePath(params float[] zAndRadius)
    {
        MovementPath path = new MovementPath();
        // Pairs of values; an odd trailing value is dropped by the integer division.
        path.numPathPoints = zAndRadius.Length / 2;
        // Elements are set in place below, so MovementPathData must be a value type.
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

        // Three planes, not four: A's end and B's moved start are the same plane.
        Assert.Equal(3, manager.levelPath.numPathPoints);
        // 10 along A plus 6 along B.
        Assert.Equal(16f, manager.GetTotalPathLength(), 4);

        // 13 along the path: halfway between the planes at z 10 and z 16.
        MovementPathData plane = new MovementPathData();
        manager.CalculatePathPlaneAtDistance(ref plane, 13f, 0);
        Assert.Equal(1, plane.indexToLeftPathPlane);
        Assert.Equal(new Vector3(0, 0, 13), plane.pathPlane.planeCenter);
        Assert.Equal(3f, plane.pathPlane.radiusX, 4);      // between 2 and 4
        Assert.Equal(2f, plane.pathPlane.radiusY, 4);      // 1 scaled by 2
        // 10/16 = 0.625 and 16/16 = 1; halfway between them is 0.8125.
        Assert.Equal(0.8125f, plane.pathPlane.percentage, 4); // between 10/16 and 16/16

        // A point outside the plane's rectangle is pulled back onto its edge.
        Vector3 pos = new Vector3(5, -7, 13);
        Quaternion towards = Quaternion.identity;
        Assert.True(LevelPathManager.ClampPositionToPathSquare(plane, ref pos, ref towards, 1f, 1f));
        // x 5 is clamped to radiusX 3, and y -7 to radiusY 2.
        Assert.Equal(new Vector3(3, -2, 13), pos);
        // Unity's Vector3 == compares within a small tolerance, so the normalized vectors may
        // differ slightly.
        Assert.True(towards * Vector3.forward == new Vector3(3, -2, 0).normalized);  // facing that edge point

        // The circle clamp hands its result back too (x and y within radiusX); world to relative: x and y as
        // fractions of the radii, in z and w.
        pos = new Vector3(5, -7, 13);
        Assert.True(LevelPathManager.ClampPositionToPathCircle(plane, ref pos, ref towards, 1f));
        Assert.Equal(new Vector3(3, -3, 13), pos);
        Vector4 rel = Vector4.zero;
        // 1.5 / radiusX 3 = 0.5 and -1 / radiusY 2 = -0.5.
        manager.MapWorld2Rel(plane, new Vector3(1.5f, -1, 13), ref rel);
        Assert.Equal(0.5f, rel.z, 4);
        Assert.Equal(-0.5f, rel.w, 4);
    }

    [Fact]
    public void AReversedPathTurnsEachPlaneAboutItsOwnUp()
    {
        // Both planes banked 30 degrees about z, written out, then read back reversed.
        LevelPathManager source = new LevelPathManager(WritePath(0, 2, 10, 2), 1f, false);
        Quaternion bank = Quaternion.Euler(0, 0, 30);
        for (int i = 0; i < 2; i++)
        {
            source.levelPath.pathPoints[i].pathPlane.localToWorldRotation = bank;
            source.levelPath.pathPoints[i].pathPlane.worldToLocalRotation = Quaternion.Inverse(bank);
        }
        MemoryStream stream = new MemoryStream();
        source.levelPath.Write(new BinaryWriter(stream));
        // true reads the path reversed.
        MovementPathPlane plane = new LevelPathManager(stream.ToArray(), 1f, true).levelPath.pathPoints[0].pathPlane;

        Vector3 local = new Vector3(1, 2, 3);
        Assert.True(plane.worldToLocalRotation * (plane.localToWorldRotation * local) == local); // still each other's inverse
        Assert.True(plane.localToWorldRotation * Vector3.forward == Vector3.back);            // facing back along the path
        Assert.True(plane.localToWorldRotation * Vector3.up == bank * Vector3.up);            // with the same bank
    }
}
