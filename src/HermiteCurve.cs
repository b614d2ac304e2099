using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// Simple point structure we need to cover time and space.
public class CurveControlPoint
{
	//Constructors
	public CurveControlPoint(Vector2 _pos, float _time = 0)
	{
		// Time defaults to 0, so points built only from a position still interpolate cleanly in
		// time along the curve.
		Position = _pos;
		Time = _time;
	}

	// Copy constructor
	public CurveControlPoint(CurveControlPoint tp)
	{
		Position = tp.Position;
		Time = tp.Time;
		// distance and keyPoint are copied too, so a subdivided list keeps the running arc
		// distance and the flag marking true control points.
		distance = tp.distance;
		keyPoint = tp.keyPoint;
	}

	//properties
	public Vector2 Position { get; set; }	// Position data
	public float Time { get; set; }			// Time data
	public float distance;					// distance along spline

	// Whether is a true control point제어 지점, or a subdivision in the middle.
	public bool keyPoint = true;

	// Scalar multiplication. Assignment on-the-fly.
	 public static CurveControlPoint operator * (float d, CurveControlPoint a)
	{
		// The arithmetic operators build fresh points, so distance resets to 0 and keyPoint to
		// true; they are only meant for tangent maths on Position and Time.
		return new CurveControlPoint (a.Position * d, a.Time * d);
	}

	// Multiplication by scalar.
	 public static CurveControlPoint operator * (CurveControlPoint a, float d)
	{
		return new CurveControlPoint (a.Position * d, a.Time * d);
	}

	// Division by scalar.
	public static CurveControlPoint operator / (CurveControlPoint a, float d)
	{
		return new CurveControlPoint (a.Position / d, a.Time / d);
	}

	// Addition of two control points.
	public static CurveControlPoint operator + (CurveControlPoint a, CurveControlPoint b)
	{
		return new CurveControlPoint (a.Position + b.Position, a.Time + b.Time);
	}

	// Subtraction of two control points.
	public static CurveControlPoint operator - (CurveControlPoint a, CurveControlPoint b)
	{
		return new CurveControlPoint (a.Position - b.Position, a.Time - b.Time);
	}

}

[System.Serializable]
public class HermiteCurve : MonoBehaviour {

	// Self-explanatory임오.
	private const int DEFAULT_MAX_CAPACITY = 1024;

	// Are we receiving input only over a time range? Allows trails. 트레일을 허용합니다.
	public bool trailMode = false;

	/// <summary>
	/// MonoBehaviour components are created by Unity, which calls this parameterless constructor,
	/// so the default capacity applies to scene instances.
	/// </summary>
	public HermiteCurve() : this(DEFAULT_MAX_CAPACITY)
	{

	}

	// How many control points to read in from a certain time span.
	public int trailLength = 12;
	
	private int maxCapacity= DEFAULT_MAX_CAPACITY;

	// Constructor where we can specify our own capacity.
	public HermiteCurve(int _maxCapacity)
	{
		// A capacity of -1 means unbounded: the list grows freely and AddPoint never drops or
		// rejects points.
		maxCapacity = _maxCapacity;

		if (maxCapacity != -1)
		{
			ControlPoints = new List<CurveControlPoint>(maxCapacity);
		}
		else
		{
			ControlPoints = new List<CurveControlPoint>();
		}

		InProgress = false;
	}

	// Property for getting and setting control points.
	public List<CurveControlPoint> ControlPoints { get; set; }
	public bool InProgress { get; set; }

	// Set our list of control points equal to a new list.
	public void setControlPoints( List<CurveControlPoint> _controlPoints )
	{
		ControlPoints = _controlPoints;
	}

	// Wipe out all the data from our curve.
	public void Clear()
	{
		ControlPoints.Clear();
		InProgress = false;

	}

	public void AddPoint (CurveControlPoint cp)
	{
		// In trail mode the oldest point is dropped once trailLength is reached, so the list acts
		// as a sliding window; this is skipped when capacity is unbounded.
		if (trailMode && maxCapacity != -1 && ControlPoints.Count >= trailLength)
		{
			ControlPoints.RemoveRange(0,1);
		}

		// Once a bounded curve is full and trail mode is off, further points are silently ignored.
		if (maxCapacity == -1 || ControlPoints.Count < maxCapacity)
		{
			ControlPoints.Add(cp);
			if (ControlPoints.Count > 1)
			{
				CurveControlPoint previousCP = ControlPoints[ControlPoints.Count-2];
				// distance is cumulative straight-line length from the first point, e.g. points
				// (0,0), (3,4), (3,10) get distances 0, 5 and 11.
				cp.distance = previousCP.distance + Vector2.Distance(cp.Position, previousCP.Position);
			}
		}
		
	}

	public float GetLength()
	{
		float length = 0.0f;
		// With zero or one point the loop never runs and the length is 0.
		int n = ControlPoints.Count;

		for (int i = 1; i < n; ++i)
		{
			length += Vector2.Distance( ControlPoints[i-1].Position, ControlPoints[i].Position );
		}

		return length;
	}

	public Bounds GetBounds()
	{
		// With no points the min stays above the max, so the returned bounds are not meaningful;
		// callers should check for an empty curve first.
		float minX = float.MaxValue;
		float minY = float.MaxValue;
		float maxX = float.MinValue;
		float maxY = float.MinValue;

		for (int i = 0; i<ControlPoints.Count; ++i)
		{
			Vector2 pt = ControlPoints[i].Position;

			minX = Mathf.Min(minX, pt.x);
			minY = Mathf.Min(minY, pt.y);
			maxX = Mathf.Max(maxX, pt.x);
			maxY = Mathf.Max(maxY, pt.y);
		}

		Bounds bounds = new Bounds();
		bounds.SetMinMax( new Vector3(minX, minY, 0), new Vector3(maxX, maxY, 0) );
		return bounds;
	}


	public static List<CurveControlPoint> subdivide( List<CurveControlPoint> inputList, float maxLen )
	{
		// Every input point is copied, so the caller's points are never modified by the later
		// distance or keyPoint handling.
		List<CurveControlPoint> subdividedList = new List<CurveControlPoint>(inputList.Count * 2);

	    for (int index = 0; index < inputList.Count; index++)
	    {    
	    	subdividedList.Add( new CurveControlPoint(inputList[index]) );

	        if (index < inputList.Count - 1)
	        {
	            float length = Vector2.Distance( inputList[index].Position, inputList[index+1].Position );
	            // Are we below the maxLen? At 0?
	            if (length == 0.0f || maxLen <= 0.0f || length <= maxLen)
	            {
	            	continue;
	            }

	            // For example, length 50 with maxLen 20 gives 3 pieces, so points at t = 1/3 and
	            // 2/3 are inserted between the two originals.
	            int subdivisions = Mathf.CeilToInt(length/maxLen);

	            for( int subIndex=1; subIndex < subdivisions; subIndex++)
	            {
					//Add new subdivided point 세분된 새 포인트 추가
	                subdividedList.Add( GetHermitePoint( inputList, index, ((1.0f * subIndex)/subdivisions) ) );
	            }
	        }
	        
	    }

		return subdividedList;
	}

	// Get points on our curve that do not need to be control points.
	// Used by our subdivide function
	//컨트롤 포인트가 될 필요가 없는 곡선의 점들을 가져옵니다.
	private static CurveControlPoint GetHermitePoint(List<CurveControlPoint> controlPoints, int idx, float t)
	{
		//Error Checking
		if( controlPoints == null || (idx < 0) || (idx >= controlPoints.Count) )
			return null;
		
		// The last point has no following segment, so it is returned unchanged.
		if( idx == (controlPoints.Count-1) )
			return controlPoints[controlPoints.Count-1];
	    
		t = Mathf.Clamp01(t);
		
		// Calculate Hermite Cubic
	    CurveControlPoint p1 = controlPoints[idx];
		CurveControlPoint p2 = controlPoints[idx+1];
		
		// Our incoming "In tangent" Vector, direction of curve. 접선 벡터, 곡선의 방향.
		// At the start of the curve, P2 is mirrored across P1.
		CurveControlPoint m1 = ( (idx > 0) ? controlPoints[idx-1] : (2f * controlPoints[idx] - controlPoints[idx+1]) );

		// Our outgoing "Out tangent" Vector.
		// At the end of the curve, P1 is mirrored across P2.
		CurveControlPoint m2 = ( (idx < (controlPoints.Count-2)) ? controlPoints[idx+2] : (2f * controlPoints[idx+1] - controlPoints[idx]) );

		// A tension of 0.5 makes this a Catmull-Rom curve, so the curve passes through every
		// control point.
		float tangentTension = 0.5f;
		Vector2 tm1 = tangentTension * (p2.Position - m1.Position),
				tm2 = tangentTension * (m2.Position - p1.Position);
		float tangentTimeM1 = tangentTension * (p2.Time - m1.Time),
			  tangentTimeM2 = tangentTension * (m2.Time - p1.Time);

		float t2 = t*t,		// t squared
			  t3 = t2*t;	// t cubed

		// Hermite blending functions
		float h00 =  2f*t3 - 3f*t2 + 1;		//  2t^3 - 3t^2 + 1
		float h10 = -2f*t3 + 3f*t2;			// -2t^3 + 3t^2
		float h01 =  t3    - 2f*t2 + t;		//   t^3 - 2t^2 + t
		float h11 =  t3    -   t2;			//   t^3 -   t^2

		Vector2? newPoint = p1.Position * h00 + p2.Position * h10 + tm1 * h01 + tm2 * h11;
		float? newTime = h00 * p1.Time + h10 * p2.Time + tangentTimeM1 * h01 + tangentTimeM2 * h11;

		CurveControlPoint cp = new CurveControlPoint((Vector2)newPoint, (float)newTime );
		// This distance is the chord from p1, not arc length along the curve, so it only
		// approximates how far along the road the point lies.
		cp.distance = p1.distance + Vector2.Distance( p1.Position, cp.Position );
		// Inserted points are flagged as not being key points, so MapRoad records U values only at
		// the real nodes.
		cp.keyPoint = false;

		return cp;
	}

}
