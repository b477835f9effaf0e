/*
 * Turns the keyframed movement of this object, driven by an Animation on it or on its nearest
 * ancestor that has one, into a MovementPath. RegneratePath first samples the clip thirty times
 * per clip-second to estimate total travel. It then samples again at a spacing derived from
 * distanceBetweenSegments, recording local position, rotation, scaled renderer extents and
 * cumulative distance per plane, and finally normalizes those distances into percentages. Every
 * frame the path is drawn as debug lines between consecutive plane centers.
 */
using UnityEngine;
using System.IO;
using System.Runtime;

public class PathAssetCreator : MonoBehaviour
{
	public MovementPath generatedPath;
	/// <summary>
	/// Desired travel between recorded planes, in the same units as the object's local positions.
	/// </summary>
	public float distanceBetweenSegments = 2000;
	public Color drawColor = Color.white;
	
	Animation pathAnimation;
	
	public string pathName = "Path";
	
	void Start()
	{
		generatedPath = new MovementPath();
		pathAnimation = GetAnimationForObject();
		// Start disables the component here and RegneratePath ends the same way, so the clip is
		// only evaluated through explicit Sample calls.
		pathAnimation.enabled = false;
		
		RegneratePath();
	}
	
	public void RegneratePath()
	{
		generatedPath = new MovementPath();
		pathAnimation = GetAnimationForObject();
		pathAnimation.enabled = true;
		
		//get the total distance of the path:
		float totalPathDistance = GetPathDistance(gameObject);

		BuildPathPlanes(gameObject, totalPathDistance, distanceBetweenSegments);
		UpdatePathPercentages();
		
		pathAnimation.enabled = false;
	}
	
	/// <summary>
	/// Steps the clip time by a thirtieth of a second and sums straight-line moves of the local
	/// position; a 2-second clip gives 60 + 1 = 61 samples, and the first pass re-samples time 0
	/// and adds nothing.
	/// </summary>
	float GetPathDistance(GameObject objectOnPath)
	{
		Vector3 lastPosition;
		Vector3 nextPosition;
		float totalDistance = 0;
		
		Vector3 objectExtents = objectOnPath.renderer.bounds.extents;

		
		float sampleTime = 1.0f / 30.0f;
		
		
		pathAnimation.Rewind();
		
		pathAnimation[pathAnimation.clip.name].time = 0.0f;
		pathAnimation.Sample();
		nextPosition = objectOnPath.transform.localPosition;
		
		uint numSamples = (uint)Mathf.Ceil(pathAnimation[pathAnimation.clip.name].length / sampleTime) + 1;
		// The clip state's enabled flag is forced on so Sample evaluates it, then restored after
		// the loop.
		bool wasEnabled = pathAnimation[pathAnimation.clip.name].enabled;
		pathAnimation[pathAnimation.clip.name].enabled = true;
		
		
		for ( uint i = 0; i < numSamples; i++ )
		{
			//make sure that we keep the extents scaled:
			Vector3 scaleExtents = objectExtents;
				scaleExtents.x = scaleExtents.x * objectOnPath.transform.lossyScale.x;
			scaleExtents.y = scaleExtents.y * objectOnPath.transform.lossyScale.y;
			scaleExtents.z = scaleExtents.z * objectOnPath.transform.lossyScale.z;

			
			lastPosition = nextPosition;
			
			
			pathAnimation.Sample();
			nextPosition = objectOnPath.transform.localPosition;
			totalDistance += Vector3.Distance(nextPosition, lastPosition);
			
			
			pathAnimation[pathAnimation.clip.name].time += sampleTime;
		}
		
		pathAnimation.Rewind();
		pathAnimation[pathAnimation.clip.name].enabled = wasEnabled;
		
		return(totalDistance);
	}
	
	void BuildPathPlanes(GameObject objectOnPath, float totalPathDistance, float distanceBetweenSegments)
	{
		// Fraction of the total path covered per segment: 2000 over a 10000 path is 0.2, which for
		// a 5-second clip is 1 second per segment and ceil(5 / 1) + 1 = 6 planes at times 0 to 5.
		float sampleTime = distanceBetweenSegments / totalPathDistance;

		Vector3 lastPosition;
		Vector3 nextPosition;
		float totalDistance = 0;
		
		Vector3 objectExtents = objectOnPath.renderer.bounds.extents;
		
		pathAnimation[pathAnimation.clip.name].time = 0.0f;
		pathAnimation.Sample();
		nextPosition = objectOnPath.transform.localPosition;
		
		float secondsPerSegment = sampleTime * pathAnimation[pathAnimation.clip.name].length;
		int numSamples = (int)Mathf.Ceil(pathAnimation[pathAnimation.clip.name].length / secondsPerSegment) + 1;
		
		generatedPath.numPathPoints = numSamples;
		generatedPath.pathPoints = new MovementPathData[numSamples];
		
		bool wasEnabled = pathAnimation[pathAnimation.clip.name].enabled;
		pathAnimation[pathAnimation.clip.name].enabled = true;
		
		
		for ( uint i = 0; i < numSamples; i++ )
		{
			lastPosition = nextPosition;
			
			
			pathAnimation.Sample();
			nextPosition = objectOnPath.transform.localPosition;
			
			totalDistance += Vector3.Distance(nextPosition, lastPosition);
			
			//make sure that we keep the extents scaled:
			Vector3 scaleExtents = objectExtents;
			scaleExtents.x = scaleExtents.x * objectOnPath.transform.lossyScale.x;
			scaleExtents.y = scaleExtents.y * objectOnPath.transform.lossyScale.y;
			scaleExtents.z = scaleExtents.z * objectOnPath.transform.lossyScale.z;

			
			// Each plane takes the object's pose at the sampled time; distanceOnPath sums chords
			// over these coarser samples, so the first plane sits at 0 and the last can fall short
			// of totalPathDistance.
			generatedPath.pathPoints[i].pathPlane.planeCenter = objectOnPath.transform.localPosition;
			generatedPath.pathPoints[i].pathPlane.localToWorldRotation = objectOnPath.transform.localRotation;
			generatedPath.pathPoints[i].pathPlane.worldToLocalRotation = Quaternion.Inverse(objectOnPath.transform.localRotation);
			// Radii are the renderer's bounds extents multiplied by the object's lossy scale.
			generatedPath.pathPoints[i].pathPlane.radiusX = scaleExtents.x;
			generatedPath.pathPoints[i].pathPlane.radiusY = scaleExtents.y;
			generatedPath.pathPoints[i].pathPlane.distanceOnPath = totalDistance;
			generatedPath.pathPoints[i].indexToLeftPathPlane = (int)i;			
			pathAnimation[pathAnimation.clip.name].time += secondsPerSegment;
		}
		
		pathAnimation.Rewind();
		pathAnimation[pathAnimation.clip.name].enabled = wasEnabled;
	}
	
	void UpdatePathPercentages()
	{
		// Same normalization as MovementPath.UpdatePathPercentages: dividing by the last plane's
		// distance makes its percentage exactly 1.
		float totalPathDistance = generatedPath.pathPoints[generatedPath.numPathPoints-1].pathPlane.distanceOnPath;
		for ( uint i = 0; i < generatedPath.numPathPoints; i++ )
		{
			generatedPath.pathPoints[i].pathPlane.percentage = generatedPath.pathPoints[i].pathPlane.distanceOnPath / totalPathDistance;
		}
	}
	
	void drawPath()
	{
		for ( int i = 0; i < generatedPath.numPathPoints-1; i++ )
		{
			Debug.DrawLine(generatedPath.pathPoints[i].pathPlane.planeCenter, generatedPath.pathPoints[i+1].pathPlane.planeCenter, drawColor);
		}
	}
	
	/// <summary>
	/// Walks up the parent chain until a transform has an Animation, returning null if none does.
	/// </summary>
	Animation GetAnimationForObject()
	{
		// Try to find the animation in the current transform or one of its parents
		Animation animation = gameObject.animation;
		Transform currentTransform = transform;
		while (animation == null && currentTransform != null)
		{
			currentTransform = currentTransform.parent;
			if (currentTransform != null)
			{
				animation = currentTransform.GetComponent<Animation>();
			}
		}
		return animation;
	}
	
	void Update()
	{
		drawPath();
	}
}
