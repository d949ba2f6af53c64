// Stand-in for HOTween (Holoville.HOTween): the plug-ins that say how a property moves: plain values
// (float, Vector3, Color, Quaternion), rotations by Euler angles, one axis of a Vector3, and paths.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	/// <summary>Reads and writes one field or property (public or not) of a target by name.</summary>
	internal class Accessor
	{
		static readonly Dictionary<(Type, string), Accessor> cache = new Dictionary<(Type, string), Accessor>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		PropertyInfo propertyInfo;
		FieldInfo fieldInfo;

		public Type Type
		{
			get { return propertyInfo != null ? propertyInfo.PropertyType : fieldInfo.FieldType; }
		}

		public static Accessor Find(Type type, string name)
		{
			Accessor a;
			if (name == null)
			{
				return null;
			}
			if (cache.TryGetValue((type, name), out a))
			{
				return a;
			}
			for (var t = type; t != null && a == null; t = t.BaseType)
			{
				var p = t.GetProperty(name, Flags);
				if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
				{
					a = new Accessor { propertyInfo = p };
					break;
				}
				var f = t.GetField(name, Flags);
				if (f != null && !f.IsInitOnly)
				{
					a = new Accessor { fieldInfo = f };
				}
			}
			cache[(type, name)] = a;
			return a;
		}

		public object Get(object target)
		{
			return propertyInfo != null ? propertyInfo.GetValue(target) : fieldInfo.GetValue(target);
		}

		public void Set(object target, object value)
		{
			if (propertyInfo != null)
			{
				propertyInfo.SetValue(target, value);
			}
			else
			{
				fieldInfo.SetValue(target, value);
			}
		}
	}

	/// <summary>The ease curves: t from 0 to 1 gives how far along the value is (Back eases overshoot).</summary>
	internal static class EaseCurves
	{
		const float BackAmount = 1.70158f;

		public static float Evaluate(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.Linear:
					return t;
				case EaseType.EaseInQuad:
					return t * t;
				case EaseType.EaseOutQuad:
					return 1 - (1 - t) * (1 - t);
				case EaseType.EaseInOutQuad:
					return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
				case EaseType.EaseInOutCubic:
					return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
				case EaseType.EaseInQuart:
					return t * t * t * t;
				case EaseType.EaseInExpo:
					return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
				case EaseType.EaseOutExpo:
					return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
				case EaseType.EaseInBack:
					return t * t * ((BackAmount + 1) * t - BackAmount);
				case EaseType.EaseOutBack:
				{
					float u = t - 1;
					return 1 + u * u * ((BackAmount + 1) * u + BackAmount);
				}
				case EaseType.EaseOutBounce:
					return Bounce(t);
				default:
					return t;
			}
		}

		// Four falling arcs, each lower than the one before, landing at 1.
		static float Bounce(float t)
		{
			const float k = 7.5625f, w = 2.75f;
			if (t < 1 / w)
			{
				return k * t * t;
			}
			if (t < 2 / w)
			{
				t -= 1.5f / w;
				return k * t * t + 0.75f;
			}
			if (t < 2.5f / w)
			{
				t -= 2.25f / w;
				return k * t * t + 0.9375f;
			}
			t -= 2.625f / w;
			return k * t * t + 0.984375f;
		}
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	/// <summary>How one property of a tween's target moves from its start to its end.</summary>
	public abstract class ABSTweenPlugin
	{
		/// <summary>The plug-in's own ease, used instead of the tween's when given.</summary>
		internal EaseType? ease;
		internal bool relative;
		internal object target;
		internal Accessor accessor;

		internal ABSTweenPlugin Copy()
		{
			return (ABSTweenPlugin)MemberwiseClone();
		}

		/// <summary>Ties the plug-in to the property; false when it cannot tween a value of that type.</summary>
		internal bool Bind(object target, Accessor accessor)
		{
			this.target = target;
			this.accessor = accessor;
			return Accepts(accessor.Type);
		}

		internal abstract bool Accepts(Type type);
		/// <summary>A To tween: from the current value to the plug-in's.</summary>
		internal abstract void Capture();
		/// <summary>A From tween: from the plug-in's value back to the current one.</summary>
		internal virtual void CaptureFrom()
		{
			Capture();
		}
		/// <summary>Sets the property at that eased position (0 start, 1 end).</summary>
		internal abstract void Apply(float e);

		internal object Value
		{
			get { return accessor.Get(target); }
			set { accessor.Set(target, value); }
		}

		internal static Vector3 Lerp(Vector3 a, Vector3 b, float e)
		{
			return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
		}

		internal static float Lerp(float a, float b, float e)
		{
			return a + (b - a) * e;
		}
	}

	/// <summary>A plain end value: float, Vector3, Color, Quaternion (or Euler angles for a Quaternion).</summary>
	internal class PlugValue : ABSTweenPlugin
	{
		readonly object given;
		object start, end;

		public PlugValue(object given)
		{
			this.given = given;
		}

		internal override bool Accepts(Type type)
		{
			if (given == null)
			{
				return false;
			}
			if (type == typeof(float))
			{
				return given is float || given is int || given is double;
			}
			if (type == typeof(Quaternion))
			{
				return given is Quaternion || given is Vector3;
			}
			return type == typeof(Vector3) && given is Vector3 || type == typeof(Color) && given is Color;
		}

		object Given
		{
			get
			{
				if (accessor.Type == typeof(float))
				{
					return Convert.ToSingle(given);
				}
				if (accessor.Type == typeof(Quaternion) && given is Vector3)
				{
					return Quaternion.Euler((Vector3)given);
				}
				return given;
			}
		}

		internal override void Capture()
		{
			start = Value;
			end = Given;
		}

		internal override void CaptureFrom()
		{
			end = Value;
			start = Given;
		}

		internal override void Apply(float e)
		{
			if (start is float)
			{
				Value = Lerp((float)start, (float)end, e);
			}
			else if (start is Vector3)
			{
				Value = Lerp((Vector3)start, (Vector3)end, e);
			}
			else if (start is Color)
			{
				Color a = (Color)start, b = (Color)end;
				Value = new Color(Lerp(a.r, b.r, e), Lerp(a.g, b.g, e), Lerp(a.b, b.b, e), Lerp(a.a, b.a, e));
			}
			else if (start is Quaternion)
			{
				Value = e <= 0 ? (Quaternion)start : e >= 1 ? (Quaternion)end : Quaternion.Slerp((Quaternion)start, (Quaternion)end, e);
			}
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	using Holoville.HOTween.Plugins.Core;

	/// <summary>
	/// A rotation to Euler angles (added to the current ones when relative). By default the shortest
	/// arc; with Beyond360 the Euler angles themselves are interpolated, so -360 is a full turn.
	/// </summary>
	public class PlugQuaternion : ABSTweenPlugin
	{
		readonly Vector3 angles;
		bool beyond360;
		Quaternion startRotation, endRotation;
		Vector3 startAngles, endAngles;

		public PlugQuaternion(Vector3 p_endVal, EaseType p_easeType, bool p_isRelative)
		{
			angles = p_endVal;
			ease = p_easeType;
			relative = p_isRelative;
		}

		public PlugQuaternion Beyond360(bool p_beyond360 = true)
		{
			beyond360 = p_beyond360;
			return this;
		}

		internal override bool Accepts(Type type)
		{
			return type == typeof(Quaternion);
		}

		internal override void Capture()
		{
			startRotation = (Quaternion)Value;
			startAngles = startRotation.eulerAngles;
			endAngles = relative ? startAngles + angles : angles;
			endRotation = Quaternion.Euler(endAngles);
		}

		internal override void Apply(float e)
		{
			if (beyond360)
			{
				Value = Quaternion.Euler(Lerp(startAngles, endAngles, e));
			}
			else
			{
				Value = e <= 0 ? startRotation : e >= 1 ? endRotation : Quaternion.Slerp(startRotation, endRotation, e);
			}
		}
	}

	/// <summary>Moves a Vector3 through the points at an even speed, on straight lines or a smooth curve.</summary>
	public class PlugVector3Path : ABSTweenPlugin
	{
		const int CurveSteps = 16;
		readonly Vector3[] path;
		readonly PathType pathType;
		Vector3[] points;
		float[] lengths;

		public PlugVector3Path(Vector3[] p_path, PathType p_type)
		{
			path = p_path == null ? new Vector3[0] : (Vector3[])p_path.Clone();
			pathType = p_type;
		}

		public PlugVector3Path(Vector3[] p_path, EaseType p_easeType) : this(p_path, PathType.Curved)
		{
			ease = p_easeType;
		}

		internal override bool Accepts(Type type)
		{
			return type == typeof(Vector3);
		}

		/// <summary>Starts where the property is: when that is not the first point, it is put before it.</summary>
		internal override void Capture()
		{
			var through = new List<Vector3>(path);
			Vector3 current = (Vector3)Value;
			if (through.Count == 0 || (through[0] - current).magnitude > 1e-4f)
			{
				through.Insert(0, current);
			}
			points = pathType == PathType.Curved && through.Count > 2 ? Curve(through) : through.ToArray();
			lengths = new float[points.Length];
			for (int i = 1; i < points.Length; i++)
			{
				lengths[i] = lengths[i - 1] + (points[i] - points[i - 1]).magnitude;
			}
		}

		/// <summary>A Catmull-Rom curve through the points, cut into short straight pieces.</summary>
		static Vector3[] Curve(List<Vector3> p)
		{
			var result = new List<Vector3> { p[0] };
			for (int i = 0; i < p.Count - 1; i++)
			{
				Vector3 p0 = i > 0 ? p[i - 1] : p[i], p1 = p[i], p2 = p[i + 1], p3 = i + 2 < p.Count ? p[i + 2] : p[i + 1];
				for (int s = 1; s <= CurveSteps; s++)
				{
					float t = (float)s / CurveSteps, t2 = t * t, t3 = t2 * t;
					result.Add(0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t2 + (3 * p1 - p0 - 3 * p2 + p3) * t3));
				}
			}
			return result.ToArray();
		}

		internal override void Apply(float e)
		{
			if (points.Length == 1)
			{
				Value = points[0];
				return;
			}
			float total = lengths[lengths.Length - 1];
			float d = Math.Min(1, Math.Max(0, e)) * total;
			int i = 1;
			while (i < points.Length - 1 && lengths[i] < d)
			{
				i++;
			}
			float seg = lengths[i] - lengths[i - 1];
			Value = seg <= 0 ? points[i] : Lerp(points[i - 1], points[i], (d - lengths[i - 1]) / seg);
		}
	}

	/// <summary>Tweens one axis of a Vector3 (the other axes stay free for other tweens).</summary>
	public abstract class PlugVector3Axis : ABSTweenPlugin
	{
		readonly int axis;
		readonly float endValue;
		float start, end;

		internal PlugVector3Axis(int axis, float p_endVal, EaseType p_easeType, bool p_isRelative)
		{
			this.axis = axis;
			endValue = p_endVal;
			ease = p_easeType;
			relative = p_isRelative;
		}

		internal override bool Accepts(Type type)
		{
			return type == typeof(Vector3);
		}

		float Axis
		{
			get { Vector3 v = (Vector3)Value; return axis == 0 ? v.x : v.y; }
			set { Vector3 v = (Vector3)Value; if (axis == 0) v.x = value; else v.y = value; Value = v; }
		}

		internal override void Capture()
		{
			start = Axis;
			end = relative ? start + endValue : endValue;
		}

		internal override void CaptureFrom()
		{
			end = Axis;
			start = relative ? end + endValue : endValue;
		}

		internal override void Apply(float e)
		{
			Axis = Lerp(start, end, e);
		}
	}

	public class PlugVector3X : PlugVector3Axis
	{
		public PlugVector3X(float p_endVal, EaseType p_easeType, bool p_isRelative = false) : base(0, p_endVal, p_easeType, p_isRelative) { }
	}

	public class PlugVector3Y : PlugVector3Axis
	{
		public PlugVector3Y(float p_endVal, EaseType p_easeType, bool p_isRelative = false) : base(1, p_endVal, p_easeType, p_isRelative) { }
	}
}
