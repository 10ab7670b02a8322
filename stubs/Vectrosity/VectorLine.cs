// Stand-in for the Vectrosity plug-in (VectorLine, LineType): keeps its points, makes splines and curves and measures along them; draws nothing.
using System;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous
	}

	public class VectorLine
	{
		// 2D lines keep z at 0.
		public Vector3[] points;

		public VectorLine(string name, Vector2[] points, Material material, float width, LineType lineType)
			: this(name, new Vector3[points.Length], material, width, lineType)
		{
			for (int i = 0; i < points.Length; i++)
			{
				this.points[i] = points[i];
			}
		}

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			this.points = points;
		}

		// Fills the first segments + 1 points with a Catmull-Rom spline through the given points.
		public void MakeSpline(Vector2[] splinePoints, int segments)
		{
			int last = splinePoints.Length - 1;
			for (int i = 0; i <= segments; i++)
			{
				float u = (float)i / segments * last;
				int span = Math.Min((int)u, last - 1);
				float t = u - span;
				Vector3 p0 = splinePoints[Math.Max(span - 1, 0)];
				Vector3 p1 = splinePoints[span];
				Vector3 p2 = splinePoints[span + 1];
				Vector3 p3 = splinePoints[Math.Min(span + 2, last)];
				points[i] = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t * t + (3f * p1 - p0 - 3f * p2 + p3) * t * t * t);
			}
		}

		// Fills the points with a cubic Bezier curve from anchor1 to anchor2.
		public void MakeCurve(Vector3 anchor1, Vector3 control1, Vector3 anchor2, Vector3 control2)
		{
			int segments = points.Length - 1;
			for (int i = 0; i <= segments; i++)
			{
				float t = (float)i / segments;
				float s = 1f - t;
				points[i] = s * s * s * anchor1 + 3f * s * s * t * control1 + 3f * s * t * t * control2 + t * t * t * anchor2;
			}
		}

		public float GetLength()
		{
			float length = 0;
			for (int i = 1; i < points.Length; i++)
			{
				length += Vector3.Distance(points[i - 1], points[i]);
			}
			return length;
		}

		public Vector2 GetPoint01(float distance)
		{
			return GetPoint3D01(distance);
		}

		// The point at that share (0..1) of the line's length.
		public Vector3 GetPoint3D01(float distance)
		{
			float target = Mathf.Clamp01(distance) * GetLength();
			for (int i = 1; i < points.Length; i++)
			{
				float step = Vector3.Distance(points[i - 1], points[i]);
				if (step > 0 && target <= step)
				{
					return Vector3.Lerp(points[i - 1], points[i], target / step);
				}
				target -= step;
			}
			return points[points.Length - 1];
		}
	}
}
