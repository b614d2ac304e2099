/*
 * Evaluates quadratic and cubic Bezier curves in closed form, giving position, first derivative
 * and second derivative at a parameter t running from the start point at 0 to the end point at 1.
 * The Draw helpers sample those functions and emit Gizmos lines, either a polyline along the curve
 * or unit rays along the normal of its local plane, so they draw only when called during gizmo
 * drawing.
 */
using System;
using UnityEngine;

/// <summary>
/// Bezier class, use global static functions to evaluate curve
/// Includes Quadratic and Cubic.
/// </summary>
public static class Bezier
{

	public static class Quadratic
	{
		
		public static Vector3 GetPosition (Vector3 startPoint, Vector3 ctrlPoint, Vector3 endPoint, float t)
		{
			float oneMinusT = 1f - t;
			return
				oneMinusT * oneMinusT * startPoint +
				2f * oneMinusT * t * ctrlPoint +
				t * t * endPoint;
		}
		
		
		/// <summary>
		/// Derivative of GetPosition with respect to t; at t = 0 it is 2 (ctrl - start), pointing
		/// from the start toward the control point.
		/// </summary>
		public static Vector3 GetTangent (Vector3 startPoint, Vector3 ctrlPoint, Vector3 endPoint, float t)
		{
			return
				(2f * t - 2f) * startPoint +
				(-4f * t + 2f) * ctrlPoint +
				(2f * t) * endPoint;
		}
		
		/// <summary>
		/// The second derivative of a quadratic is constant, so t is ignored.
		/// </summary>
		public static Vector3 GetAcceleration (Vector3 startPoint, Vector3 ctrlPoint, Vector3 endPoint, float t)
		{
			return
				(2f) * startPoint +
				(-4f) * ctrlPoint +
				(2f) * endPoint;
		}

		public static void DrawCurve (Vector3 startPoint, Vector3 ctrlPoint, Vector3 endPoint, int segments = 10)
		{
			// Draws segments straight pieces sampled at segments + 1 evenly spaced values of t;
			// with segments 0 the step is infinite and the loop draws nothing.
			float step = 1f / segments;

			for (int s = 0; s < segments; s++)
			{
				Vector3 p0 = GetPosition (startPoint, ctrlPoint, endPoint, s * step);
				Vector3 p1 = GetPosition (startPoint, ctrlPoint, endPoint, (s + 1) * step);

				Gizmos.DrawLine (p0, p1);
			}
		}

		public static void DrawUpVectors (Vector3 startPoint, Vector3 ctrlPoint, Vector3 endPoint, int segments = 30)
		{
			float step = 1f / segments;

			for (int s = 0; s <= segments; s++)
			{
				Vector3 p0 = GetPosition (startPoint, ctrlPoint, endPoint, s * step);
				Vector3 d0 = GetTangent (startPoint, ctrlPoint, endPoint, s * step);
				Vector3 a0 = GetAcceleration (startPoint, ctrlPoint, endPoint, s * step);
				// Tangent and acceleration of a quadratic both lie in the plane of its three
				// points, so their cross product, and every ray, points the same way.
				Vector3 up = Vector3.Cross (d0, a0);

				// Sanity check for NaN and Infinity trig functions
				if (up.magnitude < .01f)
					up = Vector3.up;

				up.Normalize ();

				Gizmos.DrawRay (p0, up);
			}
		}
	}

	public static class Cubic
	{

		/// <summary>
		/// Each control point belongs to its own end: startCtrl is weighted 3(1-t)²t and endCtrl
		/// 3(1-t)t², so arguments run start, its control, end, its control rather than in curve
		/// order.
		/// </summary>
		public static Vector3 GetPosition (Vector3 startPoint, Vector3 startCtrl, Vector3 endPoint, Vector3 endCtrl, float t)
		{
			float tt = t * t;
			float oneMinusT = 1f - t;
			float oneMinusT2 = oneMinusT * oneMinusT;
			return
				oneMinusT2 * oneMinusT * startPoint +
				3f * oneMinusT2 * t * startCtrl +
				3f * oneMinusT * tt * endCtrl +
				tt * t * endPoint;
		}

		
		public static Vector3 GetTangent (Vector3 startPoint, Vector3 startCtrl, Vector3 endPoint, Vector3 endCtrl, float t)
		{
			float tt = t * t;
			return
				(-3f * tt + 6f * t - 3f) * startPoint +
				(9f * tt - 12f * t + 3f) * startCtrl +
				(6f * t - 9f * tt) * endCtrl +
				(3f * tt) * endPoint;
		}
		

		/// <summary>
		/// Derivative of GetTangent, linear in t; at t = 0 it is 6 (start - 2·startCtrl + endCtrl).
		/// </summary>
		public static Vector3 GetAcceleration (Vector3 startPoint, Vector3 startCtrl, Vector3 endPoint, Vector3 endCtrl, float t)
		{
			return
				(-6f * t + 6f) * startPoint +
				(18f * t - 12f) * startCtrl +
				(-18f * t + 6f) * endCtrl +
				(6f * t) * endPoint;
		}


		public static void DrawCurve (Vector3 startPoint, Vector3 startCtrl, Vector3 endPoint, Vector3 endCtrl, int segments = 30)
		{
			float step = 1f / segments;
			
			for (int s = 0; s < segments; s++)
			{
				Vector3 p0 = GetPosition (startPoint, startCtrl, endPoint, endCtrl, s * step);
				Vector3 p1 = GetPosition (startPoint, startCtrl, endPoint, endCtrl, (s + 1) * step);
				
				Gizmos.DrawLine (p0, p1);
			}
		}
		

		public static void DrawUpVectors (Vector3 startPoint, Vector3 startCtrl, Vector3 endPoint, Vector3 endCtrl, int segments = 30)
		{
			float step = 1f / segments;
			
			// Runs to segments inclusive so both ends get a ray; unlike the quadratic case the
			// direction can flip along an S-shaped curve.
			for (int s = 0; s <= segments; s++)
			{
				Vector3 p0 = GetPosition (startPoint, startCtrl, endPoint, endCtrl, s * step);
				Vector3 d0 = GetTangent (startPoint, startCtrl, endPoint, endCtrl, s * step);
				Vector3 a0 = GetAcceleration (startPoint, startCtrl, endPoint, endCtrl, s * step);
				Vector3 up = Vector3.Cross (d0, a0);
				
				// Sanity check for trig functions
				if (up.magnitude < .01f)
					up = Vector3.up;
				
				up.Normalize ();
				
				Gizmos.DrawRay (p0, up);
			}
		}
	}
}
