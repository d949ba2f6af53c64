// Stand-in for the PriveLio framework's UI tween helpers (CountAnimation, PopupAnimation,
// AnimateScaleUpAndDown and the GameObject fade/blink/bounce/popup/rotate extensions), built on the
// HOTween stand-in.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

/// <summary>On a text mesh: counts its number up (or down) to a value over a time, as a tween.</summary>
public class CountAnimation : MonoBehaviour
{
	bool known;
	int shown;
	string suffix = "";
	string format = "#,##0";
	Tweener count;

	/// <summary>
	/// Counts from the number shown (from 0 with fromZero) to value in duration seconds; each frame
	/// the text is the number in that .NET format, followed by suffix.
	/// </summary>
	public void Do(int value, float duration = 0.5f, bool fromZero = false, string suffix = "", string format = "#,##0")
	{
		float from = fromZero ? 0 : Shown();
		this.suffix = suffix ?? "";
		this.format = string.IsNullOrEmpty(format) ? "#,##0" : format;
		Stop();
		Current = from;
		if (duration <= 0)
		{
			Current = value;
			return;
		}
		count = HOTween.To(this, duration, new TweenParms().Prop("Current", (float)value).Ease(EaseType.Linear));
	}

	/// <summary>Stops counting and shows 0.</summary>
	public void Reset()
	{
		Stop();
		Current = 0;
	}

	void Stop()
	{
		if (count != null)
		{
			count.Kill();
			count = null;
		}
	}

	int Shown()
	{
		if (known)
		{
			return shown;
		}
		int n;
		var text = GetComponent<tk2dTextMesh>();
		string digits = text == null || text.text == null ? "" : text.text.Replace(",", "").Trim();
		return int.TryParse(digits, out n) ? n : 0;
	}

	/// <summary>The number counted so far, shown rounded.</summary>
	float Current
	{
		get { return shown; }
		set
		{
			shown = (int)Math.Round(value);
			known = true;
			var text = GetComponent<tk2dTextMesh>();
			if (text != null)
			{
				text.text = shown.ToString(format) + suffix;
			}
		}
	}
}

/// <summary>The popup's show animation settings: the game waits ShowDuration before its own animations.</summary>
public class PopupAnimation : MonoBehaviour
{
	public float ShowDuration = 0.3f;
}

/// <summary>While enabled, its object's scale pulses up and down; disabled, the scale goes back.</summary>
public class AnimateScaleUpAndDown : MonoBehaviour
{
	[SerializeField] float scaleUp = 1.1f;
	[SerializeField] float halfPeriod = 0.5f;

	Vector3 baseScale;
	Tweener pulse;

	void OnEnable()
	{
		baseScale = transform.localScale;
		pulse = HOTween.To(transform, halfPeriod, new TweenParms().Prop("localScale", baseScale * scaleUp).Loops(-1, LoopType.Yoyo).Ease(EaseType.EaseInOutQuad));
	}

	void OnDisable()
	{
		if (pulse != null)
		{
			pulse.Kill();
			pulse = null;
			if (transform != null)
			{
				transform.localScale = baseScale;
			}
		}
	}
}

namespace PriveLio
{
	/// <summary>
	/// Tweens on a GameObject. The fades change the alpha of the object's tk2d sprites and text meshes
	/// (and those of its children for the Recursively ones).
	/// </summary>
	public static class GameObjectTweenExtensions
	{
		/// <summary>Fades its sprite or text out and in for ever, each way in duration seconds.</summary>
		public static Tweener Blink(this GameObject go, float duration)
		{
			var target = FirstColored(go);
			if (target == null)
			{
				return null;
			}
			HOTween.Kill(target);
			Color c = GetColor(target);
			c.a = c.a > 0.5f ? 0 : 1;
			return HOTween.To(target, duration, new TweenParms().Prop("color", c).Loops(-1, LoopType.Yoyo).Ease(EaseType.Linear));
		}

		/// <summary>Hops count times, height world units up and back, in duration seconds in all; then onComplete.</summary>
		public static Tweener Bounce(this GameObject go, int count, int height, int duration, TweenDelegate.TweenCallback onComplete)
		{
			int legs = Math.Max(1, count) * 2;
			var parms = new TweenParms().Prop("localPosition", new PlugVector3Y(height, EaseType.EaseOutQuad, true)).Loops(legs, LoopType.Yoyo);
			if (onComplete != null)
			{
				parms.OnComplete(onComplete);
			}
			return HOTween.To(go.transform, (float)duration / legs, parms);
		}

		/// <summary>Shows the object and fades its sprites and texts in from transparent.</summary>
		public static Tweener FadeIn(this GameObject go, float duration)
		{
			go.SetActive(true);
			return Fade(Colored(go, false), duration, 0, 1);
		}

		public static Tweener FadeOut(this GameObject go, float duration)
		{
			return Fade(Colored(go, false), duration, -1, 0);
		}

		/// <summary>Shows the object and fades it and its children in from transparent to alpha.</summary>
		public static Tweener FadeInRecursively(this GameObject go, float duration, float alpha = 1f)
		{
			go.SetActive(true);
			return Fade(Colored(go, true), duration, 0, alpha);
		}

		public static Tweener FadeOutRecursively(this GameObject go, float duration)
		{
			return Fade(Colored(go, true), duration, -1, 0);
		}

		/// <summary>Shows the object and grows it from nothing to its scale (one when it had none).</summary>
		public static Tweener Popup(this GameObject go, float duration)
		{
			go.SetActive(true);
			Vector3 scale = go.transform.localScale;
			if (scale.magnitude < 1e-4f)
			{
				scale = Vector3.one;
			}
			HOTween.Kill(go.transform);
			go.transform.localScale = Vector3.zero;
			return HOTween.To(go.transform, duration, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseOutBack));
		}

		/// <summary>Popup and FadeIn together.</summary>
		public static Tweener PopupFadeIn(this GameObject go, float duration)
		{
			var popup = go.Popup(duration);
			Fade(Colored(go, false), duration, 0, 1);
			return popup;
		}

		/// <summary>Turns it by angle degrees about z (beyond a full turn) in duration seconds.</summary>
		public static Tweener Rotate(this GameObject go, float angle, float duration)
		{
			var turn = new PlugQuaternion(new Vector3(0, 0, angle), EaseType.Linear, true).Beyond360();
			return HOTween.To(go.transform, duration, new TweenParms().Prop("localRotation", turn));
		}

		/// <summary>Tweens the alpha of each from `start` (negative: where it is) to `end`; gives the first tween.</summary>
		static Tweener Fade(List<Component> targets, float duration, float start, float end)
		{
			Tweener first = null;
			foreach (var target in targets)
			{
				HOTween.Kill(target);
				Color c = GetColor(target);
				if (start >= 0)
				{
					c.a = start;
					SetColor(target, c);
				}
				c.a = end;
				var tween = HOTween.To(target, duration, new TweenParms().Prop("color", c).Ease(EaseType.Linear));
				if (first == null)
				{
					first = tween;
				}
			}
			return first;
		}

		static bool IsColored(Component c)
		{
			return c is tk2dBaseSprite || c is tk2dTextMesh;
		}

		static List<Component> Colored(GameObject go, bool children)
		{
			var list = new List<Component>();
			foreach (var c in children ? go.GetComponentsInChildren<Component>(true) : go.components.ToArray())
			{
				if (IsColored(c))
				{
					list.Add(c);
				}
			}
			return list;
		}

		/// <summary>Its own sprite or text, else the first in its children (its own come first in that list).</summary>
		static Component FirstColored(GameObject go)
		{
			var all = Colored(go, true);
			return all.Count > 0 ? all[0] : null;
		}

		static Color GetColor(Component c)
		{
			return (Color)c.GetType().GetProperty("color", BindingFlags.Instance | BindingFlags.Public).GetValue(c);
		}

		static void SetColor(Component c, Color color)
		{
			c.GetType().GetProperty("color", BindingFlags.Instance | BindingFlags.Public).SetValue(c, color);
		}
	}
}
