using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Wraps one MovementPath of ordered plane points and maps positions to and from each plane's local
/// frame. Local x and y lie across the plane, bounded by radiusX and radiusY; local +z is the plane
/// normal.
/// </summary>
public class LevelPathManager
{

    /// <summary>
    /// Bit flags, so one collision call can report two sides at once, e.g. Left|Up = 5.
    /// </summary>
    public enum CollidingPlane
    {
        None = 0,
        Left = 1 << 0,
        Right = 1 << 1,
        Up = 1 << 2,
        Down = 1 << 3
    }

    //##### CONSTRUCTOR #####
    public LevelPathManager( TextAsset pathText, float scaley, bool reverse )
    {
        levelPath = new MovementPath();
        levelPath.Clear();

        // A null asset leaves an empty path.
        if( pathText == null )
            return;

        MemoryStream path = new MemoryStream( pathText.bytes );
        BinaryReader reader = new BinaryReader( path );

        levelPath.Read( reader, scaley, reverse );

        // Closing the reader also closes the MemoryStream.
        reader.Close();
    }

    /// <summary>
    /// A null array throws in the MemoryStream constructor.
    /// </summary>
    public LevelPathManager( byte[] path, float scaley, bool reverse )
    {
        levelPath = new MovementPath();
        levelPath.Clear();

        MemoryStream stream = new MemoryStream( path );
        BinaryReader reader = new BinaryReader( stream );

        levelPath.Read( reader, scaley, reverse );

        reader.Close();

    }

    /// <summary>
    /// Rotated by a plane's localToWorldRotation to give that plane's up in world space.
    /// </summary>
    static Vector3 cachedUpVector = Vector3.up;


    /////////////////// BEGIN ///////////////////
    public static byte[] CombinePaths(TextAsset[] pathTexts, Vector3[] offsets)
    {
        // Builds one serialized path from blocks placed at their offsets. Mismatched array lengths
        // return null.
        if (pathTexts.Length != offsets.Length)
        {
            Debug.Log("pathTexts length and offsets length are not the same");
            return null;
        }

        //### CREATE AN ARRAY OF LEVEL PATH MANAGERS ###
        LevelPathManager[] levelPathManagers = new LevelPathManager[pathTexts.Length];

        //### READ BLOCKS ###
        for (int i = 0; i < pathTexts.Length; i++)
        {
            // Each block is read unscaled and unreversed. The offset moves the plane centres only;
            // rotations are kept.
            levelPathManagers[i] = new LevelPathManager(pathTexts[i], 1.0f, false);

            //ADD OFFSET TO THE PLAEN CENTER
            for (int p = 0; p < levelPathManagers[i].levelPath.pathPoints.Length; p++)
            {
                levelPathManagers[i].levelPath.pathPoints[p].pathPlane.planeCenter += offsets[i];
            }

        }

        //### COMBINE THE MANAGERS TOGETHER ###
        LevelPathManager levelManager = levelPathManagers[0];
        // At least one block is required: index 0 is used unconditionally and receives all
        // appended blocks.
        for (int i = 1; i < levelPathManagers.Length; i++)
        {
            levelManager.Append(levelPathManagers[i]);
        }

        // Appended points still carry the distances and percentages they were read with until
        // these two calls rebuild them over the whole path.
        levelManager.levelPath.RecalculatePlaneDistances();

        levelManager.levelPath.UpdatePathPercentages();
        // Only logs when the path does not close into a loop; nothing is changed.
        levelManager.CheckFirstAndFinalPlanes();

        //### WRITE OUT ###
        MemoryStream stream = new MemoryStream();
        byte[] data = null;
        try
        {
            BinaryWriter w = new BinaryWriter(stream);
            levelManager.levelPath.Write(w);
            w.Close();
            // MemoryStream.ToArray still works after the writer has closed the stream.
            data = stream.ToArray();
            stream.Close();
        }
        catch (Exception e)
        {
            stream.Close();
            Debug.Log("Exception " + e.ToString());
            // Any write failure is logged and returns null.
            data = null;
        }

        return data;
    }

    //return block percentages as well
    public static byte[] CombinePaths(TextAsset[] pathTexts, Vector3[] offsets, int nb, ref float[] percentageblock)
    {
        //### CREATE AN ARRAY OF LEVEL PATH MANAGERS ###
        LevelPathManager[] levelPathManagers = new LevelPathManager[nb];

        //### READ BLOCKS ###
        for (int i = 0; i < nb; i++)
        {
            // pathTexts, offsets and percentageblock must each hold at least nb entries; this
            // overload checks no lengths.
            levelPathManagers[i] = new LevelPathManager(pathTexts[i], 1.0f, false);
            // Block length comes from distanceOnPath as loaded, before offsets and joining, and is
            // later divided by the combined length. Example: blocks of 30 and 70 give 0.3 and 0.7.
            // The shares sum to 1 only when each block ends where the next begins.
            percentageblock[i] = levelPathManagers[i].GetTotalPathLength();

            //ADD OFFSET TO THE PLAEN CENTER
            for (int p = 0; p < levelPathManagers[i].levelPath.pathPoints.Length; p++)
            {
                levelPathManagers[i].levelPath.pathPoints[p].pathPlane.planeCenter += offsets[i];
            }                            
        }

        //### COMBINE THE MANAGERS TOGETHER ###
        LevelPathManager levelManager = levelPathManagers[0];
        for (int i = 1; i < levelPathManagers.Length; i++)
        {
            levelManager.Append(levelPathManagers[i]);
        }

        levelManager.levelPath.RecalculatePlaneDistances();

        levelManager.levelPath.UpdatePathPercentages();
        levelManager.CheckFirstAndFinalPlanes();

        float totallength = levelManager.GetTotalPathLength();
        for (int i = 0; i < nb; i++) percentageblock[i] /= totallength;

        //### WRITE OUT ###
        MemoryStream stream = new MemoryStream();
        byte[] data = null;
        try
        {
            BinaryWriter w = new BinaryWriter(stream);
            levelManager.levelPath.Write(w);
            w.Close();
            data = stream.ToArray();
            stream.Close();
        }
        catch (Exception e)
        {
            stream.Close();
            Debug.Log("Exception " + e.ToString());
            data = null;
        }

        return data;
    }
    /////////////////// END ///////////////////


    public void Append(LevelPathManager appendPathManager)
    {
        //first make sure this last path point connects
        Vector3 last_position = levelPath.pathPoints[levelPath.pathPoints.Length - 1].pathPlane.planeCenter;
        Vector3 first_position = appendPathManager.levelPath.pathPoints[0].pathPlane.planeCenter;

        float dist = (Vector3.Distance(last_position, first_position));
        // A gap over 1 unit is only logged; the blocks are still joined as they are.
        if (dist > 1.0f)
        {
            Debug.Log("path components may not properly connect because concatenating paths is > 1");

            Debug.Log("old final pos = " + last_position + " new fist pos = " + first_position);

        }

        MovementPathData[] oldData = levelPath.pathPoints;
        MovementPathData[] appendData = appendPathManager.levelPath.pathPoints;

        // Example: 10 old and 5 appended points give 14. The appended block's first point is
        // dropped and the old last point is kept.
        levelPath.numPathPoints = oldData.Length + appendData.Length - 1; //1 minus b/c last item of old data should = first item of append data
        levelPath.pathPoints = new MovementPathData[levelPath.numPathPoints];

        int index = 0;

        for (int i = 0; i < oldData.Length; i++)
        {
            levelPath.pathPoints[index] = oldData[i];
            index++;
        }

        //start at 1 becasue of the 1 minus length above
        for (int i = 1; i < appendData.Length; i++)
        {
            // Appended points keep their own distanceOnPath and percentage until
            // RecalculatePlaneDistances and UpdatePathPercentages run.
            levelPath.pathPoints[index] = appendData[i];
            index++;
        }


    }

    public void CheckFirstAndFinalPlanes()
    {
        Vector3 last_position = levelPath.pathPoints[levelPath.pathPoints.Length-1].pathPlane.planeCenter;
        Vector3 first_position = levelPath.pathPoints[0].pathPlane.planeCenter;

        float dist = (Vector3.Distance(last_position, first_position));

        if (dist > 1.0f)
        {
            Debug.Log("path not connect at end because distance is > 1");
            Debug.Log("lastPlane pos = " + last_position + " firstPlane pos = " + first_position);
        }
    }

    /// <summary>
    /// Valid only once distances have been computed; needs at least one point.
    /// </summary>
    public float GetTotalPathLength()
    {
        return levelPath.pathPoints[levelPath.numPathPoints - 1].pathPlane.distanceOnPath;
    }

    /// <summary>
    /// Maps 0..1 to 0..100, clamped.
    /// </summary>
    public float GetHumanReadablePercentage(MovementPathData plane)
    {
        float tempPercentage = plane.pathPlane.percentage;
        tempPercentage *= 100.0f;
        tempPercentage = Mathf.Clamp(tempPercentage, 0.0f, 100.0f);
        return tempPercentage;
    }

    public float GetAdjustedHumanReadablePercentage( MovementPathData plane )
    {
        float tempPercentage = GetHumanReadablePercentage(plane);
        // Scales by 100/99 so that 99% already reads 100. Example: 49.5 becomes 50.
        tempPercentage *= (1.0f / 99.0f) * 100.0f;
        tempPercentage = Mathf.Clamp(tempPercentage, 0.0f, 100.0f);
        return tempPercentage;
    }

    /// <summary>
    /// Clamps local x to ±percPathX*radiusX and local y to ±percPathY*radiusY, leaving local z as
    /// it is. pathPos and outRotationToIntersection are written only when a clamp happened. The
    /// rotation turns from the plane centre toward the clamped point, using the plane's up.
    /// </summary>
    public static bool ClampPositionToPathSquare( MovementPathData pathData, ref Vector3 pathPos, ref Quaternion outRotationToIntersection, float percPathX, float percPathY)
    {
        bool intersection = false;

        //move the point into the local space of the block (where the block is at (0,0,0) )
        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;

        //we can then rotate the point into the block space
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;

        //here, pathPos2.z isn't really important because we're in block space and we test X and Y agaisnt the plane
        if (pathPos2.x < percPathX * -pathData.pathPlane.radiusX)
        {
            pathPos2.x = percPathX * -pathData.pathPlane.radiusX;
            intersection = true;
        }

        if (pathPos2.x > percPathX * pathData.pathPlane.radiusX)
        {
            pathPos2.x = percPathX * pathData.pathPlane.radiusX;
            intersection = true;
        }

        if (pathPos2.y < percPathY * -pathData.pathPlane.radiusY)
        {
            pathPos2.y = percPathY * -pathData.pathPlane.radiusY;
            intersection = true;
        }

        if (pathPos2.y > percPathY * pathData.pathPlane.radiusY)
        {
            pathPos2.y = percPathY * pathData.pathPlane.radiusY;
            intersection = true;
        }


        if (intersection)
        {
            Vector3 worldUp = pathData.pathPlane.localToWorldRotation * LevelPathManager.cachedUpVector;
            MathFcns.GetRotationTowardPoint( pathData.pathPlane.planeCenter, pathData.pathPlane.localToWorldRotation * pathPos2 + pathData.pathPlane.planeCenter, worldUp, ref outRotationToIntersection);

            translatedPos = pathData.pathPlane.localToWorldRotation * pathPos2;
            pathPos = translatedPos + pathData.pathPlane.planeCenter;
        }

        return intersection;
    }

    /// <summary>
    /// Despite the circle wording, both axes are limited to ±percPath*radiusX and radiusY is
    /// unused, so the bound is a square. outRotationToIntersection is always written, toward the
    /// unclamped position; pathPos is written only on a clamp.
    /// </summary>
    public static bool ClampPositionToPathCircle( MovementPathData pathData, ref Vector3 pathPos, ref Quaternion outRotationToIntersection, float percPath)
    {
        bool intersection = false;

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;
        // This equals pathPos.
        Vector3 worldBallPos = translatedPos + pathData.pathPlane.planeCenter;
        Vector3 worldUp = pathData.pathPlane.localToWorldRotation * LevelPathManager.cachedUpVector;
        MathFcns.GetRotationTowardPoint( pathData.pathPlane.planeCenter, worldBallPos, worldUp, ref outRotationToIntersection );

        // this all has to do with the z component right now, which i'm not using
        float circleDist = percPath * pathData.pathPlane.radiusX; //we should work off radiusX as the circle radius

        //remember the '-' in front becuase circle should clamp with symmetrical radiuses at zero
        Vector3 testPoint = Vector3.zero;
        testPoint.x = circleDist;
        testPoint.y = circleDist;

        // Abs keeps the bound symmetric even for a negative percPath.
        float percX = Mathf.Abs(testPoint.x); //shouldn't be affected by -
        float percY = Mathf.Abs(testPoint.y);

        if (pathPos2.x < -percX)
        {
            pathPos2.x = -percX;
            intersection = true;
        }

        if (pathPos2.x > percX)
        {
            pathPos2.x = percX;
            intersection = true;
        }

        if (pathPos2.y < -percY)
        {
            pathPos2.y = -percY;
            intersection = true;
        }

        if (pathPos2.y > percY)
        {
            pathPos2.y = percY;
            intersection = true;
        }

        if (intersection)
        {
            translatedPos = pathData.pathPlane.localToWorldRotation * pathPos2;
            pathPos = translatedPos + pathData.pathPlane.planeCenter;
        }

        return intersection;
    }

    /// <summary>
    /// z and w receive local x and y as fractions of the radii, ±1 at the plane edge. relXY.x and
    /// relXY.y are left as they were.
    /// </summary>
    public void MapWorld2Rel( MovementPathData pathData, Vector3 pathPos, ref Vector4 relXY)
    {
        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;

        relXY.z = pathPos2.x / pathData.pathPlane.radiusX;
        relXY.w = pathPos2.y / pathData.pathPlane.radiusY;
    }

    public uint CollidePathInfo( MovementPathData pathData, ref Vector3 pathPos, ref Vector4 relXY, float percPath)
    {
        LevelPathManager.CollidingPlane retCode = LevelPathManager.CollidingPlane.None;

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;


        // relXY.x is the distance left to the nearest side edge at full radius, without percPath.
        // It is negative on the -x side and 0 once past the edge. Example with radiusX 5: local x
        // -3 gives -2, x 4 gives 1, x 6 gives 0.
        if ( pathPos2.x < 0.0f )
        {
            relXY.x = -(pathData.pathPlane.radiusX + pathPos2.x);
            if (relXY.x > 0.0f) relXY.x = 0.0f;
        }
        else
        {
            relXY.x = pathData.pathPlane.radiusX - pathPos2.x;
            if (relXY.x < 0.0f) relXY.x = 0.0f;
        }

        if (pathPos2.y < 0.0f)
        {
            relXY.y = -(pathData.pathPlane.radiusY + pathPos2.y);
            if (relXY.y > 0.0f) relXY.y = 0.0f;
        }
        else
        {
            relXY.y = pathData.pathPlane.radiusY - pathPos2.y;
            if (relXY.y < 0.0f) relXY.y = 0.0f;
        }

        // Computed from the unclamped position.
        relXY.z = pathPos2.x / pathData.pathPlane.radiusX;
        relXY.w = pathPos2.y / pathData.pathPlane.radiusY;


        //### HERE WE GET THE COLLISIONS FROM THE CURRENT PLANE ###
        if (pathPos2.x < percPath * -pathData.pathPlane.radiusX)
        {
            // Edges sit at percPath times the radii. Each side sets its own bit, so a corner
            // reports two.
            retCode |= LevelPathManager.CollidingPlane.Left;
            pathPos2.x = percPath * -pathData.pathPlane.radiusX;
        }

        if (pathPos2.x > percPath * pathData.pathPlane.radiusX)
        {
            retCode |= LevelPathManager.CollidingPlane.Right;
            pathPos2.x = percPath * pathData.pathPlane.radiusX;
        }

        if (pathPos2.y < percPath * -pathData.pathPlane.radiusY)
        {
            // Down is local -y and Up is local +y.
            retCode |= LevelPathManager.CollidingPlane.Down;
            pathPos2.y = percPath * -pathData.pathPlane.radiusY;
        }

        if (pathPos2.y > percPath * pathData.pathPlane.radiusY)
        {
            retCode |= LevelPathManager.CollidingPlane.Up;
            pathPos2.y = percPath * pathData.pathPlane.radiusY;
        }


        // pathPos is rewritten only when some side was hit.
        if ( retCode != LevelPathManager.CollidingPlane.None )
        {
            translatedPos = pathData.pathPlane.localToWorldRotation * pathPos2;
            pathPos = translatedPos + pathData.pathPlane.planeCenter;
        }

        return (uint)retCode;
    }

    //GAVE GROND LIGHT ON SIDES
    public uint CollidePathInfoGROUND(MovementPathData pathData, ref Vector3 pathPos, ref Vector4 relXY, float percPath)
    {
        // Same as CollidePathInfo, but the local -y side is never checked, clamped or reported.
        LevelPathManager.CollidingPlane retCode = LevelPathManager.CollidingPlane.None;

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;


        if (pathPos2.x < 0.0f)
        {
            relXY.x = -(pathData.pathPlane.radiusX + pathPos2.x);
            if (relXY.x > 0.0f) relXY.x = 0.0f;
        }
        else
        {
            relXY.x = pathData.pathPlane.radiusX - pathPos2.x;
            if (relXY.x < 0.0f) relXY.x = 0.0f;
        }

        if (pathPos2.y < 0.0f)
        {
            relXY.y = -(pathData.pathPlane.radiusY + pathPos2.y);
            if (relXY.y > 0.0f) relXY.y = 0.0f;
        }
        else
        {
            relXY.y = pathData.pathPlane.radiusY - pathPos2.y;
            if (relXY.y < 0.0f) relXY.y = 0.0f;
        }

        relXY.z = pathPos2.x / pathData.pathPlane.radiusX;
        relXY.w = pathPos2.y / pathData.pathPlane.radiusY;


        //### HERE WE GET THE COLLISIONS FROM THE CURRENT PLANE ###
        if (pathPos2.x < percPath * -pathData.pathPlane.radiusX)
        {
            retCode |= LevelPathManager.CollidingPlane.Left;
            pathPos2.x = percPath * -pathData.pathPlane.radiusX;
        }

        if (pathPos2.x > percPath * pathData.pathPlane.radiusX)
        {
            retCode |= LevelPathManager.CollidingPlane.Right;
            pathPos2.x = percPath * pathData.pathPlane.radiusX;
        }

        if (pathPos2.y > percPath * pathData.pathPlane.radiusY)
        {
            retCode |= LevelPathManager.CollidingPlane.Up;
            pathPos2.y = percPath * pathData.pathPlane.radiusY;
        }

        if (retCode != LevelPathManager.CollidingPlane.None)
        {
            translatedPos = pathData.pathPlane.localToWorldRotation * pathPos2;
            pathPos = translatedPos + pathData.pathPlane.planeCenter;
        }

        return (uint)retCode;
    }

    public uint CollidePathInfoSimple(MovementPathData pathData, ref Vector3 pathPos, float percPath)
    {
        // Same clamping as CollidePathInfo, without filling relXY.
        LevelPathManager.CollidingPlane retCode = LevelPathManager.CollidingPlane.None;

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;

        //### HERE WE GET THE COLLISIONS FROM THE CURRENT PLANE ###
        if (pathPos2.x < percPath * -pathData.pathPlane.radiusX)
        {
            retCode |= LevelPathManager.CollidingPlane.Left;
            pathPos2.x = percPath * -pathData.pathPlane.radiusX;
        }

        if (pathPos2.x > percPath * pathData.pathPlane.radiusX)
        {
            retCode |= LevelPathManager.CollidingPlane.Right;
            pathPos2.x = percPath * pathData.pathPlane.radiusX;
        }

        if (pathPos2.y < percPath * -pathData.pathPlane.radiusY)
        {
            retCode |= LevelPathManager.CollidingPlane.Down;
            pathPos2.y = percPath * -pathData.pathPlane.radiusY;
        }

        if (pathPos2.y > percPath * pathData.pathPlane.radiusY)
        {
            retCode |= LevelPathManager.CollidingPlane.Up;
            pathPos2.y = percPath * pathData.pathPlane.radiusY;
        }


        if (retCode != LevelPathManager.CollidingPlane.None)
        {
            translatedPos = pathData.pathPlane.localToWorldRotation * pathPos2;
            pathPos = translatedPos + pathData.pathPlane.planeCenter;
        }

        return (uint)retCode;
    }

    //GAVE GROND LIGHT ON SIDES
    public uint CollidePathInfoSimpleGROUND(MovementPathData pathData, ref Vector3 pathPos, float percPath)
    {
        // As CollidePathInfoSimple, but without the local -y (Down) check.
        LevelPathManager.CollidingPlane retCode = LevelPathManager.CollidingPlane.None;

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;

        //### HERE WE GET THE COLLISIONS FROM THE CURRENT PLANE ###
        if (pathPos2.x < percPath * -pathData.pathPlane.radiusX)
        {
            retCode |= LevelPathManager.CollidingPlane.Left;
            pathPos2.x = percPath * -pathData.pathPlane.radiusX;
        }

        if (pathPos2.x > percPath * pathData.pathPlane.radiusX)
        {
            retCode |= LevelPathManager.CollidingPlane.Right;
            pathPos2.x = percPath * pathData.pathPlane.radiusX;
        }

        if (pathPos2.y > percPath * pathData.pathPlane.radiusY)
        {
            retCode |= LevelPathManager.CollidingPlane.Up;
            pathPos2.y = percPath * pathData.pathPlane.radiusY;
        }

        if (retCode != LevelPathManager.CollidingPlane.None)
        {
            translatedPos = pathData.pathPlane.localToWorldRotation * pathPos2;
            pathPos = translatedPos + pathData.pathPlane.planeCenter;
        }

        return (uint)retCode;
    }

    public static bool CollidesWithPathEdgeSquare( MovementPathData pathData, Vector3 pathPos, float percPath)
    {
        // Test only: true when the point lies outside ±percPath times the radii on x or y. pathPos
        // is not changed.
        bool retCode = false;

        //### HERE WE GET THE COLLISIONS FROM THE CURRENT PLANE ###
        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;

        if (pathPos2.x < percPath * -pathData.pathPlane.radiusX)
        {
            retCode = true;
        }

        if (pathPos2.x > percPath * pathData.pathPlane.radiusX)
        {
            retCode = true;
        }
        
        if (pathPos2.y < percPath * -pathData.pathPlane.radiusY)
        {
            retCode = true;
        }

        if (pathPos2.y > percPath * pathData.pathPlane.radiusY)
        {
            retCode = true;
        }

        return retCode;
    }

    public static float GetPercentageFromPathCenterCircle(  MovementPathData pathData, 
                                                            Vector3 pathPos, 
                                                            float radiusFromPos, 
                                                            float percPath)
    {
        // radiusX serves as the radius for both axes.
        float retCode = 0.0f;

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;
        // Adding the centre back and measuring from it gives the squared length of the local
        // offset, z included.
        pathPos2 += pathData.pathPlane.planeCenter;

        float distx = MathFcns.CalculateDistanceNoSqrt(pathData.pathPlane.planeCenter, pathPos2);

        float circleDist = percPath * pathData.pathPlane.radiusX; //we should work off radiusX as the circle radius

        // The result is a squared ratio, so 1 means at the bound. Example: local (3,4,0),
        // radiusFromPos 0, percPath 1, radiusX 10 gives 25/100 = 0.25, i.e. half way out in
        // distance.
        retCode = (distx + (radiusFromPos * radiusFromPos)) / (circleDist * circleDist);

        return retCode;
    }

    public static void GetPercentageFromPathCenterSquare(MovementPathData pathData,
                                                            Vector3 pathPos,
                                                            float radiusFromPosX,
                                                            float radiusFromPosY,
                                                            float percPathX,
                                                            float percPathY,
                                                            out float outPercX,
                                                            out float outPercY)
    {

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;

        //translate back to center
        pathPos2 += pathData.pathPlane.planeCenter;

        //calculate the distance from the planeCenter
        float distx = pathPos2.x - pathData.pathPlane.planeCenter.x;
        float disty = pathPos2.y - pathData.pathPlane.planeCenter.y;

        //den is radiusx * percentages (absolute?)
        float den = percPathX * pathData.pathPlane.radiusX;
        float den2 = percPathY * pathData.pathPlane.radiusY;

        // Signed per axis, with radiusFromPos added on both sides. Example: radiusX 10, percPathX
        // 1, radiusFromPosX 1: local x 4 gives 0.5, local x -4 gives -0.3.
        outPercX = (distx + radiusFromPosX) / den;
        outPercY = (disty + radiusFromPosY) / den2;

    }

    public static float GetPercentageFromPathCenterSquare(  MovementPathData pathData,
                                                            Vector3 pathPos,
                                                            float radiusFromPos,
                                                            float percPath)
    {
        // Same computation as GetPercentageFromPathCenterCircle.
        float retCode = 0.0f;

        Vector3 translatedPos = pathPos - pathData.pathPlane.planeCenter;
        Vector3 pathPos2 = pathData.pathPlane.worldToLocalRotation * translatedPos;

        //translate back to center
        pathPos2 += pathData.pathPlane.planeCenter;

        //calculate the squared distance from the planeCenter
        float distx = MathFcns.CalculateDistanceNoSqrt(pathData.pathPlane.planeCenter, pathPos2);

        //den is radiusx * percentages (absolute?)
        float den = percPath * pathData.pathPlane.radiusX;

        retCode = (distx + (radiusFromPos * radiusFromPos)) / (den * den);

        return retCode;
    }


    //for three points, two of which are in the path data and one of which can come from any space
    public static void ConvertPointToPlaneSpace(MovementPathData pathData, Vector3 universePos, out Vector3 planeSpacePos)
    {
        //### TO CONVERT A POINT IN WORLDSPACE TO PLANESPACE, USE WORLDTOLOCAL ###
        planeSpacePos = pathData.pathPlane.worldToLocalRotation * universePos;
    }

    /// <summary>
    /// The plane centre cancels out, so the result equals worldToLocal*(pos1-pos2).
    /// </summary>
    public static void SubtractPointsInPlaneSpace(MovementPathData pathData, Vector3 pos1, Vector3 pos2, out Vector3 planeSpacePos)
    {
        //### SUBTRACT UNIVERSE AND THE PLANEPOS
        Vector3 planeSpacePos1 = pos1 - pathData.pathPlane.planeCenter;
        planeSpacePos1 = pathData.pathPlane.worldToLocalRotation * planeSpacePos1;
        //### TO CONVERT A POINT IN WORLDSPACE TO PLANESPACE, USE WORLDTOLOCAL ###

        Vector3 planeSpacePos2 = pos2 - pathData.pathPlane.planeCenter;
        planeSpacePos2 = pathData.pathPlane.worldToLocalRotation * planeSpacePos2;

        //### REMEMBER TO SUBTRACT THE PLANESPACE POSITIONS NOT ANY POINT, UNIVERSE OR OTHEWRISE ###
        planeSpacePos = planeSpacePos1 - planeSpacePos2;
    }

    /// <summary>
    /// With interpolateCurrent, Quaternion.Lerp runs from the path rotation to the current one:
    /// interpolatePercentage 0 snaps to the path and 1 keeps the current rotation.
    /// additionalRotation is in Euler degrees and is applied afterwards in the object's own axes.
    /// </summary>
    public static void RotateObjectForwardOnPath( MovementPathData pathData, ref Transform gameObjTrans, Vector3 additionalRotation, bool interpolateCurrent, float interpolatePercentage )
    {
        Quaternion newLocalRotation = pathData.pathPlane.localToWorldRotation;


        //interpolate if we should - this mainly smoothes out the rotation by interpolating between spheres
        if (interpolateCurrent)
            gameObjTrans.localRotation = Quaternion.Lerp(newLocalRotation, gameObjTrans.localRotation, interpolatePercentage);
        else
            gameObjTrans.localRotation = newLocalRotation;

        //HANDLE ADDITIONAL ROTATION - px -> UP/'HEAD', py -> FORWARD/'TAIL', pz -> SIDE TO SIDE/'WINGS'
        if (additionalRotation.x != 0.0f || additionalRotation.y != 0.0f || additionalRotation.z != 0.0f)
            gameObjTrans.Rotate(additionalRotation, Space.Self);
    }

    /// <summary>
    /// Rotates currentPathPos about the plane centre: centre + R*(p - centre).
    /// </summary>
    public static void MapAbsolutePathPositionToUniversePosition( MovementPathData pathData, Vector3 currentPathPos, ref Vector3 universePos)
    {
        //### FIRST SUBTRACT FROM ORIGIN SO THAT PLANECENTER IS AT (0,0,0) ###
        Vector3 planeSpacePos = currentPathPos - pathData.pathPlane.planeCenter;

        LevelPathManager.MapPathPositionRelativePlaneToUniversePosition(pathData, planeSpacePos, ref universePos);
    }

    /// <summary>
    /// Here currentPathPos is already relative to the plane centre.
    /// </summary>
    public static void MapPathPositionRelativePlaneToUniversePosition( MovementPathData pathData, Vector3 currentPathPos, ref Vector3 universePos)
    {
        //### LOCAL PLANE COORDS -> GLOBAL UNIVERSE COORDS with rotation only - so that origin is still 0,0,0 ###
        universePos = pathData.pathPlane.localToWorldRotation * currentPathPos;

        //### FINALLY TRANSLATE FROM (0,0,0) TO THE ACTUAL PLANE CENTER IN WORLD COORDINATES ###
        universePos = universePos + pathData.pathPlane.planeCenter;
    }

    /// <summary>
    /// Direction only, with no translation.
    /// </summary>
    public static void AlignVectorForwardOnPath( MovementPathData pathData, Vector3 pathVector, out Vector3 universeVector)
    {
        universeVector = pathData.pathPlane.localToWorldRotation * pathVector;
    }

    //NOTE: make SURE that the two points are sequential unless you want the percentage across the entire line
    public static float GetPercentageBetweenPathPoints(MovementPathData pathPointBehind, MovementPathData pathPointInFront, Vector3 position)
    {
        return MathFcns.GetClosestPointOnALine(pathPointBehind.pathPlane.planeCenter, pathPointInFront.pathPlane.planeCenter, position );
    }

    /// <summary>
    /// frontIndex is not stored; the result records behindIndex as its left plane. Unity's Lerp
    /// functions clamp percentage to 0..1, so values outside that range give an end plane. The two
    /// rotations are lerped independently.
    /// </summary>
    public static void InterpolatePlane( MovementPathData pathPointBehind, MovementPathData pathPointInFront, int behindIndex, int frontIndex, float percentage, ref MovementPathData interpolatedPathPoint )
    {
        interpolatedPathPoint.indexToLeftPathPlane = behindIndex;
        interpolatedPathPoint.pathPlane.planeCenter = Vector3.Lerp(pathPointBehind.pathPlane.planeCenter, pathPointInFront.pathPlane.planeCenter, percentage );
        interpolatedPathPoint.pathPlane.localToWorldRotation = Quaternion.Lerp(pathPointBehind.pathPlane.localToWorldRotation, pathPointInFront.pathPlane.localToWorldRotation, percentage);
        interpolatedPathPoint.pathPlane.worldToLocalRotation = Quaternion.Lerp(pathPointBehind.pathPlane.worldToLocalRotation, pathPointInFront.pathPlane.worldToLocalRotation, percentage);

        interpolatedPathPoint.pathPlane.radiusX = Mathf.Lerp(pathPointBehind.pathPlane.radiusX, pathPointInFront.pathPlane.radiusX, percentage);
        interpolatedPathPoint.pathPlane.radiusY = Mathf.Lerp(pathPointBehind.pathPlane.radiusY, pathPointInFront.pathPlane.radiusY, percentage);
        interpolatedPathPoint.pathPlane.percentage = Mathf.Lerp(pathPointBehind.pathPlane.percentage, pathPointInFront.pathPlane.percentage, percentage);
        interpolatedPathPoint.pathPlane.distanceOnPath = Mathf.Lerp(pathPointBehind.pathPlane.distanceOnPath, pathPointInFront.pathPlane.distanceOnPath, percentage);
    }

    public static void InterpolatePlane(MovementPathData pathPointBehind, MovementPathData pathPointInFront, int behindIndex, int frontIndex, Vector3 position, ref MovementPathData interpolatedPathPoint)
    {
        //find closest point and local percentage
        float percentage = MathFcns.GetClosestPointOnALine(pathPointBehind.pathPlane.planeCenter, pathPointInFront.pathPlane.planeCenter, position);
        LevelPathManager.InterpolatePlane(pathPointBehind, pathPointInFront, behindIndex, frontIndex, percentage, ref interpolatedPathPoint);
    }

    /// <summary>
    /// Returns the plane at a 0..1 position along the path. Percentages must not decrease along the
    /// array. Values ≥1 or ≤0 return the end planes, with indexToLeftPathPlane set to their index.
    /// </summary>
    public void CalculatePathPlaneAtPathPercentage( ref MovementPathData pathPlane, float percentage, int startingIndex )
    {
        int arrayLength = levelPath.numPathPoints;

        //if you've passed the end of the array, just return the last index - if you've passed the beginning - return the first
        if ( percentage >= 1.0f )
        {
            pathPlane = levelPath.pathPoints[arrayLength - 1];
            pathPlane.indexToLeftPathPlane = arrayLength - 1;
            return;
        }
        else if( percentage <= 0.0f )
        {
            pathPlane = levelPath.pathPoints[0];
            pathPlane.indexToLeftPathPlane = 0;
            return;
        }

        // The walk starts at startingIndex. It stays inside the array only if the first point's
        // percentage is at most, and the last point's at least, any target between 0 and 1.
        int i = startingIndex; 

        float thisPlaneData = levelPath.pathPoints[i].pathPlane.percentage;
        // Both values start from startingIndex, so the forward walk always steps at least once and
        // i-1 stays valid.
        float nextPlaneData = levelPath.pathPoints[i].pathPlane.percentage;

        //BOIL DOWN TWO CASES: FIRST IF YOU'RE LOOKING FORWARD ON THE ARRAY, SECOND - IF YOU'RE LOOKING BACKWARDS THROUGH THE ARRAY

        //### FIRST CASE - LOOKING BACKWARDS IF THRESHOLD IS GOING TO LEFT ###
        if (thisPlaneData > percentage)
        {
            //FIND NEXT PLANE THAT'S ACTUALLY LESS THAN
            while (nextPlaneData >= percentage)
            {
                thisPlaneData = nextPlaneData;
                i--;

                nextPlaneData = levelPath.pathPoints[i].pathPlane.percentage;

            }

            //even when interpolating, pathsplines may have discrepencies...
            float actualPercentBetweenPlanes = 0.0f;
            // Equal neighbouring values leave the fraction at 0 instead of dividing by zero.
            if (thisPlaneData - nextPlaneData > 0.0f)
                actualPercentBetweenPlanes = (thisPlaneData - percentage) / (thisPlaneData - nextPlaneData);

            LevelPathManager.InterpolatePlane(levelPath.pathPoints[i], levelPath.pathPoints[i+1], i, i+1, actualPercentBetweenPlanes, ref pathPlane);
            //inside the while loop it's now thisdist < dist & nextdist > dist which means we want to interpolate between "i" and "i+1" - to find the true percentage between i and i+1, we need to work backwards because we're [looking backwards] (aka finding the last ball i, you're actually looking at the restriction found in i+1)
        }
        else      //### SECOND CASE - LOOKING FORWARDS IF THRESHOLD IS GOING TO RIGHT ###
        {

            //FIND NEXT PLANE THAT'S ACTUALLY MORE THAN
            //last planes check if its >= to next plane - reason for this is that there must be something after
            while (nextPlaneData <= percentage) //once you're at percentage [x], take [x-1] vs [x] because [x-1] should actually be more than
            {
                thisPlaneData = nextPlaneData;
                i++;

                nextPlaneData = levelPath.pathPoints[i].pathPlane.percentage;
            }

            float actualPercentBetweenPlanes = 0.0f;
            // Example: neighbours at 0.2 and 0.4 with target 0.25 give a fraction of 0.25 from i-1
            // toward i.
            if (nextPlaneData - thisPlaneData > 0.0f)
                actualPercentBetweenPlanes = (percentage - thisPlaneData) / (nextPlaneData - thisPlaneData);

            LevelPathManager.InterpolatePlane(levelPath.pathPoints[i-1], levelPath.pathPoints[i], i-1, i, actualPercentBetweenPlanes, ref pathPlane);
        }
    }

    /// <summary>
    /// Same walk as CalculatePathPlaneAtPathPercentage, but over distanceOnPath, with the upper
    /// limit taken from GetTotalPathLength.
    /// </summary>
    public void CalculatePathPlaneAtDistance(ref MovementPathData pathPlane, float distance, int startingIndex)
    {
        int arrayLength = levelPath.numPathPoints;

        //if you've passed the end of the array, just return the last index - if you've passed the beginning - return the first
        if (distance >= GetTotalPathLength())
        {
            pathPlane = levelPath.pathPoints[arrayLength - 1];
            pathPlane.indexToLeftPathPlane = arrayLength - 1;
            return;
        }
        else if (distance <= 0.0f)
        {
            pathPlane = levelPath.pathPoints[0];
            pathPlane.indexToLeftPathPlane = 0;
            return;
        }

        int i = startingIndex;

        float thisPlaneData = levelPath.pathPoints[i].pathPlane.distanceOnPath;
        float nextPlaneData = levelPath.pathPoints[i].pathPlane.distanceOnPath;

        //BOIL DOWN TWO CASES: FIRST IF YOU'RE LOOKING FORWARD ON THE ARRAY, SECOND - IF YOU'RE LOOKING BACKWARDS THROUGH THE ARRAY

        //### FIRST CASE - LOOKING BACKWARDS IF THRESHOLD IS GOING TO LEFT ###
        if (thisPlaneData > distance)
        {
            //FIND NEXT PLANE THAT'S ACTUALLY LESS THAN
            while (nextPlaneData >= distance)
            {
                thisPlaneData = nextPlaneData;
                i--;

                nextPlaneData = levelPath.pathPoints[i].pathPlane.distanceOnPath;

            }

            //even when interpolating, pathsplines may have discrepencies...
            float actualPercentBetweenPlanes = 0.0f;
            if (thisPlaneData - nextPlaneData > 0.0f)
                actualPercentBetweenPlanes = (thisPlaneData - distance) / (thisPlaneData - nextPlaneData);

            LevelPathManager.InterpolatePlane(levelPath.pathPoints[i], levelPath.pathPoints[i+1], i, i+1, actualPercentBetweenPlanes, ref pathPlane);
            //inside the while loop it's now thisdist < dist & nextdist > dist which means we want to interpolate between "i" and "i+1" - to find the true percentage between i and i+1, we need to work backwards because we're [looking backwards] (aka finding the last ball i, you're actually looking at the restriction found in i+1)
        }
        else      //### SECOND CASE - LOOKING FORWARDS IF THRESHOLD IS GOING TO RIGHT ###
        {

            //FIND NEXT PLANE THAT'S ACTUALLY MORE THAN
            //last planes check if its >= to next plane - reason for this is that there must be something after
            while (nextPlaneData <= distance) //once you're at percentage [x], take [x-1] vs [x] because [x-1] should actually be more than
            {
                thisPlaneData = nextPlaneData;
                i++;

                nextPlaneData = levelPath.pathPoints[i].pathPlane.distanceOnPath;
            }

            float actualPercentBetweenPlanes = 0.0f;
            if (nextPlaneData - thisPlaneData > 0.0f)
                actualPercentBetweenPlanes = (distance - thisPlaneData) / (nextPlaneData - thisPlaneData);

            LevelPathManager.InterpolatePlane(levelPath.pathPoints[i-1], levelPath.pathPoints[i], i-1, i, actualPercentBetweenPlanes, ref pathPlane);
        }
    }

    /// <summary>
    /// World direction of the plane's local +z.
    /// </summary>
    public static void GetMovementPathNormal( MovementPathData pathData, ref Vector3 outNormal)
    {
        outNormal.x = 0.0f;
        outNormal.y = 0.0f;
        outNormal.z = 1.0f;
        outNormal = pathData.pathPlane.localToWorldRotation * outNormal;
    }

    /// <summary>
    /// Refines pathData to the segment nearest point, starting from its stored left index and
    /// stepping one segment at a time. Needs at least two path points.
    /// </summary>
    public void UpdatePathData( ref MovementPathData pathData, Vector3 point )
    {
        //### THE INDEX TO LOOK FROM IN THE LEVELPATH ARRAY WILL START WITH WHAT'S STORED IN PATH DATA ###
        int i = pathData.indexToLeftPathPlane;
        // Clamped so that i+1 is always a valid index.
        if (pathData.indexToLeftPathPlane >= levelPath.numPathPoints - 1)
            i = levelPath.numPathPoints - 2;


        bool quitLoop = false;
        int lastIndex = -1;

        Vector3 closestPoint;
        closestPoint.x = 0.0f;
        closestPoint.y = 0.0f;
        closestPoint.z = 0.0f;
        Vector3 newClosestPoint;
        int lastI = i;
        float localPerc = pathData.pathPlane.percentage; //this only is used if we don't go into the while loop or there's only 1 point in the level path

        //I believe this should iterate 95% of the time either 0, 1 or -1 times
        while (!quitLoop)
        {
            newClosestPoint = closestPoint;
            float lastPerc = localPerc;
            // A projection within PATH_CHECK_NEXT_ITEM_EPSILON (0.1) of either end tries the
            // neighbouring segment: 0.05 steps back and 0.95 steps forward.
            localPerc = MathFcns.GetClosestPointOnALine(levelPath.pathPoints[i].pathPlane.planeCenter, levelPath.pathPoints[i + 1].pathPlane.planeCenter, point, ref closestPoint);

            //look back one search in this case
            if (localPerc <= LevelPathManager.PATH_CHECK_NEXT_ITEM_EPSILON)
            {
                //out of bounds!
                if (i - 1 < 0)
                {
                    // At the first segment the walk stops, and the fraction is used as computed.
                    i = 0;
                    quitLoop = true;
                }
                else
                {
                    // Compares the point's squared distance to the previous segment's closest
                    // point with its distance to this one's. If the step got no closer, the
                    // previous segment and fraction are restored. The check is skipped on the
                    // first pass, where i == lastI.
                    float dist1 = MathFcns.CalculateDistanceNoSqrt(point, newClosestPoint);
                    float dist2 = MathFcns.CalculateDistanceNoSqrt(point, closestPoint);

                    //then it's wrong to not subtract
                    if (i != lastI && dist1 <= dist2)
                    {
                        i = lastI;
                        localPerc = lastPerc;
                        quitLoop= true;
                    }
                    else
                    {
                        lastI = i;
                        i = i - 1;
                    }
                }
            }
            else if( localPerc >= (1.0f - LevelPathManager.PATH_CHECK_NEXT_ITEM_EPSILON))
            {

                //out of bounds!
                if (i + 1 >= levelPath.numPathPoints - 1)
                {
                    // At the last segment the walk stops, and the final point becomes the front
                    // plane.
                    i = levelPath.numPathPoints - 2;
                    lastIndex = levelPath.numPathPoints - 1;
                    quitLoop = true;
                }
                else
                {
                    float dist1 = MathFcns.CalculateDistanceNoSqrt(point, newClosestPoint);
                    float dist2 = MathFcns.CalculateDistanceNoSqrt(point, closestPoint);

                    //then it's wrong to add
                    if (i != lastI && dist1 <= dist2)
                    {
                        i = lastI;
                        localPerc = lastPerc;
                        quitLoop= true;
                    }
                    else
                    {
                        lastI = i;
                        i = i + 1;
                    }
                }
            }
            else
            {
                //then we're in bounds!
                quitLoop = true;
            }
        }

        if (lastIndex == -1)
        {
            lastIndex = i + 1;
            if (lastIndex >= levelPath.numPathPoints)
                lastIndex = levelPath.numPathPoints - 1;
        }

        // Lerp clamps localPerc, so a point past either end snaps to the end plane.
        LevelPathManager.InterpolatePlane(levelPath.pathPoints[i], levelPath.pathPoints[lastIndex], i, lastIndex, localPerc, ref pathData);
    }

    /// <summary>
    /// Uses squared distances. If every plane centre is at least 1000 units away, index 0 is
    /// returned.
    /// </summary>
    public MovementPathData GetClosestMovementPathDataToPoint(Vector3 pt)
    {
        float minDistance = 1000000.0f;
        int bestIndex = 0;
        for (int i = 0; i < levelPath.numPathPoints; i++)
        {
            float dist = MathFcns.CalculateDistanceNoSqrt(levelPath.pathPoints[i].pathPlane.planeCenter, pt);
            if (dist < minDistance)
            {
                minDistance = dist;
                bestIndex = i;
            }
        }

        MovementPathData ret = levelPath.pathPoints[bestIndex];
        ret.indexToLeftPathPlane = bestIndex;
        return ret;
    }

    public void InitPathData(ref MovementPathData pathData, Vector3 point)
    {
        //NOTE: find the best pathData, but don't actually update the percentages in this guy - you'll get undesired percentage overshoot
        pathData = GetClosestMovementPathDataToPoint(point);

        // The nearest plane centre only seeds the index; UpdatePathData then interpolates along
        // the segment.
        UpdatePathData(ref pathData, point);
    }

    public static void GetVelocityVectorFromPath(MovementPathData pathData, float speedX, float speedY, float speedZ, ref Vector3 outVel)
    {
        outVel.x = 0.0f;
        outVel.y = 0.0f;
        outVel.z = 0.0f;

        Vector3 velocity;
        velocity.x = speedX;
        velocity.y = speedY;
        velocity.z = speedZ;

        // Local speeds become world velocity: x and y across the plane, z along its normal.
        outVel = pathData.pathPlane.localToWorldRotation * velocity;
    }

    /// <summary>
    /// Debug.DrawLine lasts a single frame, so this must be called every frame to stay visible.
    /// </summary>
    public void drawPath(Color color)
    {
        for (uint i = 0; i < levelPath.numPathPoints - 1; i++)
        {
            UnityEngine.Debug.DrawLine(levelPath.pathPoints[i].pathPlane.planeCenter, levelPath.pathPoints[i + 1].pathPlane.planeCenter, color);
        }
    }

    public MovementPath levelPath;

    /// <summary>
    /// A fraction of one segment; see UpdatePathData.
    /// </summary>
    private const float PATH_CHECK_NEXT_ITEM_EPSILON = 0.1f;
}
