/*
 * Finds a route between two doors over a graph of PathPoint objects in the scene. The points are
 * cached per room, and their search state is reset before each use. MarkPath spreads costs outward
 * from the start point, recording on each point the neighbour it was best reached from.
 * GetPathAndSetDistance then follows those links back from the end point.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinder : LightComponentBase {
	
	private string testRoomName;
	private PathPoint[] myPoints;

	public PathFinder () {}

	private void SetupMyPoints (CRoom roomToTest) {
		// The cache is refetched only when the tested room's name differs from the name last
		// stored, which comes from RoomsHandler.CurrentRoomName.
		if (roomToTest.name != testRoomName) {
			myPoints = GameObject.FindObjectsOfType<PathPoint>();
			testRoomName = RoomsHandler.CurrentRoomName();
		}
		for (int i = 0; i < myPoints.Length; i++) {
			myPoints[i].originatorPoint = null;
			myPoints[i].searchFlag = false;
			myPoints[i].moveDistSqr = float.PositiveInfinity;
		}
	}

	public bool HasPoints (CRoom roomToTest) {
		if (roomToTest == null)
			return false;

		SetupMyPoints(roomToTest);

		return myPoints != null && myPoints.Length > 0;
	}

	private PathPoint FindPointByDoorName (string doorName) {
		for (int i = 0; i < myPoints.Length; i++) {
			PathPoint tempPoint = myPoints[i];
			if (tempPoint.myDoor != null && tempPoint.myDoor.levelToLoad == doorName)
				return tempPoint;
		}
		return null;
	}

	private void MarkPath (PathPoint startPoint) {
		startPoint.searchFlag = true;
		startPoint.moveDistSqr = 0f;
		List<PathPoint> sweepPoints;
		// Each pass collects the flagged points, clears their flags and relaxes their neighbours.
		// A neighbour whose cost drops is flagged for the next pass, and the loop ends when a pass
		// lowers nothing.
		do {
			sweepPoints = new List<PathPoint>(4);
			
			for (int i = 0; i < myPoints.Length; i++) {
				if (myPoints[i].searchFlag)
					sweepPoints.Add(myPoints[i]);
			}
			
			for (int k = 0; k < sweepPoints.Count; k++) {
				PathPoint thisPoint = sweepPoints[k];
				thisPoint.searchFlag = false;
				for (int m = 0; m < thisPoint.points.Length; m++) {
					PathPoint iPoint = thisPoint.points[m];
					// Cost adds squared segment lengths, not lengths: steps of 3 then 4 cost 9 +
					// 16 = 25, the same as one direct step of 5, and the strict < keeps whichever
					// link came first.
					float alt = thisPoint.moveDistSqr + (thisPoint.myTransform.position - iPoint.myTransform.position).sqrMagnitude;
					if (alt < iPoint.moveDistSqr) {
						iPoint.searchFlag = true;
						iPoint.originatorPoint = thisPoint;
						iPoint.moveDistSqr = alt;
					}
				}
			}
		}
		while (sweepPoints != null && sweepPoints.Count > 0);
	}

	public PathPoint[] GetPathAndSetDistance (string fromDoorName, string toDoorName) {
	
		SetupMyPoints(RoomsHandler.GetCurrentRoom());

		PathPoint pointA = FindPointByDoorName (fromDoorName);
		if (pointA == null) 
			Debug.LogError("No startpoint for path zomg D:");

		PathPoint pointB = FindPointByDoorName (toDoorName);
		if (pointB == null) 
			Debug.LogError("No endpoint for path zomg D:");

		if (pointA != null)
			MarkPath (pointA);

		// A missing end point leaves the loop below unrun and returns an empty array.
		List<PathPoint> pathPoints = new List<PathPoint>(4);

		// Walks back from the end point through originatorPoint and inserts at the front, so the
		// array runs from start to end. An unreachable end, or a missing start, gives a
		// one-element array holding only that point.
		for (PathPoint tempPoint = pointB; tempPoint != null; tempPoint = tempPoint.originatorPoint) {
			pathPoints.Insert(0, tempPoint);
		}
		return pathPoints.ToArray();
	}	
}
