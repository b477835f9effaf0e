/*
 * Holds a serializable list of path planes and converts it to and from a binary stream: a 32-bit
 * count, then fifteen doubles per point for the center, two rotations, two radii, percentage and
 * distance along the path. Read can load a path backwards, turning each plane half a turn about
 * its Y axis and mirroring its distance and percentage. RecalculatePlaneDistances rebuilds stored
 * distances from plane centers and must run before UpdatePathPercentages, which normalizes by the
 * last point's stored distance.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime;

[System.Serializable]
public struct MovementPath
{
	/// <summary>
	/// Read and UpdatePathPercentages rely on this count, while Write stores it but loops over the
	/// array length, so the two must agree for a written path to read back correctly.
	/// </summary>
	public int numPathPoints;
	public MovementPathData[] pathPoints;
	
	//Clear the path
	//---------------
	public void Clear()
	{
		numPathPoints = 0;
		// An empty array rather than null keeps Write and the recalculation methods, which read
		// pathPoints.Length, working after a clear.
		pathPoints = new MovementPathData[0];
	}
	
	//Writes the movement path to file
	//-------------------------------
	public void Write(BinaryWriter writer)
	{
		// Each point then takes fifteen doubles (120 bytes), in the exact order Read consumes
		// them.
		writer.Write(numPathPoints);
		
		for (int i = 0; i < pathPoints.Length; i++)
		{
			
			//write the center of the plane
			writer.Write((double)(pathPoints[i].pathPlane.planeCenter.x));
			writer.Write((double)(pathPoints[i].pathPlane.planeCenter.y));
			writer.Write((double)(pathPoints[i].pathPlane.planeCenter.z));
			
			//write the local to world rotation of the plane
			if (pathPoints[i].pathPlane.localToWorldRotation.x == 0 && pathPoints[i].pathPlane.localToWorldRotation.y == 0 
				&& pathPoints[i].pathPlane.localToWorldRotation.z == 0 && pathPoints[i].pathPlane.localToWorldRotation.w == 0)
			{
				// An all-zero quaternion is not a valid rotation, so it is replaced with identity
				// in the array itself before writing, which means Write also changes the stored
				// points.
				pathPoints[i].pathPlane.localToWorldRotation = Quaternion.identity;
			}
			writer.Write((double)(pathPoints[i].pathPlane.localToWorldRotation.x));
			writer.Write((double)(pathPoints[i].pathPlane.localToWorldRotation.y));
			writer.Write((double)(pathPoints[i].pathPlane.localToWorldRotation.z));
			writer.Write((double)(pathPoints[i].pathPlane.localToWorldRotation.w));
			
			//write the world to local rotation of a plane
			if (pathPoints[i].pathPlane.worldToLocalRotation.x == 0 && pathPoints[i].pathPlane.worldToLocalRotation.y == 0 
				&& pathPoints[i].pathPlane.worldToLocalRotation.z == 0 && pathPoints[i].pathPlane.worldToLocalRotation.w == 0)
			{
				// The inverse of identity is identity, so this matches the fallback used for the
				// other rotation.
				pathPoints[i].pathPlane.worldToLocalRotation = Quaternion.Inverse(Quaternion.identity);
			}
			writer.Write((double)(pathPoints[i].pathPlane.worldToLocalRotation.x));
			writer.Write((double)(pathPoints[i].pathPlane.worldToLocalRotation.y));
			writer.Write((double)(pathPoints[i].pathPlane.worldToLocalRotation.z));
			writer.Write((double)(pathPoints[i].pathPlane.worldToLocalRotation.w));
			
			//write the radii of the plane
			writer.Write((double)(pathPoints[i].pathPlane.radiusX));
			writer.Write((double)(pathPoints[i].pathPlane.radiusY));
			
			//write the distance on the path between the paths
			writer.Write((double)(pathPoints[i].pathPlane.percentage));
			writer.Write((double)(pathPoints[i].pathPlane.distanceOnPath));
		}
		
	}
	
	//Reads a movement path from file
	//-------------------------------
	public void Read(BinaryReader reader, float scaley, bool reverse)
	{
		// Points are read in file order but, when reverse is set, stored from the back of the
		// array.
		numPathPoints = reader.ReadInt32();
		pathPoints = new MovementPathData[numPathPoints];
		
		// Need to get path length before reversing
		float pathLength = 0;
		for (int i = 0; i < pathPoints.Length; i++)
		{
			int index;
			if (reverse)
			{
				// For three points, file entries 0, 1, 2 land at indices 2, 1, 0.
				index = pathPoints.Length - 1 - i;
			}
			else
			{
				index = i;
			}
				
			pathPoints[index] = new MovementPathData();
			pathPoints[index].pathPlane = new MovementPathPlane();
			pathPoints[index].indexToLeftPathPlane = 0;
			
			//read the center of the plane
			pathPoints[index].pathPlane.planeCenter.x = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.planeCenter.y = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.planeCenter.z = (float)reader.ReadDouble();
				
			//read the local to world rotation of the plane
			pathPoints[index].pathPlane.localToWorldRotation.x = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.localToWorldRotation.y = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.localToWorldRotation.z = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.localToWorldRotation.w = (float)reader.ReadDouble();
			if (reverse)
			{
				// Right-multiplying turns the plane half a turn about its own Y axis, so it faces
				// back along the reversed route.
				pathPoints[index].pathPlane.localToWorldRotation = pathPoints[index].pathPlane.localToWorldRotation * Quaternion.Euler(0.0f, 180.0f, 0.0f);
			}
			if (pathPoints[index].pathPlane.localToWorldRotation.x == 0 && pathPoints[index].pathPlane.localToWorldRotation.y == 0 
				&& pathPoints[index].pathPlane.localToWorldRotation.z == 0 && pathPoints[index].pathPlane.localToWorldRotation.w == 0)
			{
				// The zero check comes after the flip; a zero quaternion stays zero when
				// multiplied, so the fallback still catches it.
				pathPoints[index].pathPlane.localToWorldRotation = Quaternion.identity;
			}
				
			//read the world to local rotation of the plane
			pathPoints[index].pathPlane.worldToLocalRotation.x = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.worldToLocalRotation.y = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.worldToLocalRotation.z = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.worldToLocalRotation.w = (float)reader.ReadDouble();
			if (reverse)
			{
				// Left-multiplying keeps this the inverse of the flipped local-to-world rotation,
				// because a half turn about Y is its own inverse.
				pathPoints[index].pathPlane.worldToLocalRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f) * pathPoints[index].pathPlane.worldToLocalRotation;
			}
			if (pathPoints[index].pathPlane.worldToLocalRotation.x == 0 && pathPoints[index].pathPlane.worldToLocalRotation.y == 0 
				&& pathPoints[index].pathPlane.worldToLocalRotation.z == 0 && pathPoints[index].pathPlane.worldToLocalRotation.w == 0)
			{
				pathPoints[index].pathPlane.worldToLocalRotation = Quaternion.identity;
			}		
				
			//read the radii of the plane
			pathPoints[index].pathPlane.radiusX = (float)reader.ReadDouble();
			// Only the vertical radius takes the scale factor.
			pathPoints[index].pathPlane.radiusY = (float)reader.ReadDouble() * scaley;
			
			//read the distance on the path between the paths
			pathPoints[index].pathPlane.percentage = (float)reader.ReadDouble();
			pathPoints[index].pathPlane.distanceOnPath = (float)reader.ReadDouble();
			// pathLength ends as the largest stored distance, starting from 0, which marks the far
			// end of the route.
			if (pathPoints[index].pathPlane.distanceOnPath > pathLength)
			{
				pathLength = pathPoints[index].pathPlane.distanceOnPath;
			}
		}
		
		// Finish off the reversing
		if (reverse)
		{
			for (int i = 0; i < pathPoints.Length; i++)
			{
				// Distances now count from the new start: with a length of 100, a point at 30
				// becomes 70 and its percentage 0.3 becomes 0.7.
				pathPoints[i].pathPlane.distanceOnPath = pathLength - pathPoints[i].pathPlane.distanceOnPath;
				pathPoints[i].pathPlane.percentage = 1.0f - pathPoints[i].pathPlane.percentage;
			}
		}
	}
	
	//Functions to change the path based on changes in the path planes
	//----------------------------------------------------------------
	public float RecalculatePathDistance()
	{
		Vector3 currPlanePosition;
		Vector3 nextPlanePosition;
		
		// Sums straight-line gaps between consecutive centers: centers (0,0,0), (3,4,0), (3,4,12)
		// give 5 + 12 = 17, and zero or one point gives 0.
		float travelDistance = 0;
		if ( pathPoints.Length > 0 ) // Must contain at least 1 point.
		{
			nextPlanePosition = pathPoints[0].pathPlane.planeCenter;
			for ( uint i = 1; i < pathPoints.Length; i++ )
			{
				currPlanePosition = nextPlanePosition;
				nextPlanePosition = pathPoints[i].pathPlane.planeCenter;
				travelDistance += Vector3.Distance(nextPlanePosition, currPlanePosition);
			}
		}
	
		return travelDistance;
	}
	
	public void RecalculatePlaneDistances()
	{
		Vector3 currPlanePosition;
		Vector3 nextPlanePosition;
		float travelDistance = 0;
		
		if ( pathPoints.Length > 0 ) // Must contain at least 1 point.
		{
			nextPlanePosition = pathPoints[0].pathPlane.planeCenter;
			// Stores running totals, so the same centers get distances 0, 5 and 17, and the last
			// one equals RecalculatePathDistance.
			pathPoints[0].pathPlane.distanceOnPath = 0;
			for ( uint i = 1; i < pathPoints.Length; i++ )
			{
				currPlanePosition = nextPlanePosition;
				nextPlanePosition = pathPoints[i].pathPlane.planeCenter;
				
				travelDistance += Vector3.Distance(nextPlanePosition, currPlanePosition);
				pathPoints[i].pathPlane.distanceOnPath = travelDistance;
			}
		}
	}
	
	public void UpdatePathPercentages()
	{
		// Needs at least one point; stored distances 0, 5, 17 give percentages 0, about 0.29 and
		// 1.
		float totalPathDistance = pathPoints[numPathPoints - 1].pathPlane.distanceOnPath;
		for ( uint i = 0; i < numPathPoints; i++ )
		{
			pathPoints[i].pathPlane.percentage = pathPoints[i].pathPlane.distanceOnPath / totalPathDistance;
		}
	}
}
