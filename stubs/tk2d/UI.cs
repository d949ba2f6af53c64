// Stand-in for 2D Toolkit (tk2d) UI: buttons (tk2dUIItem), the paged scroller (tk2dUIScrollPage)
// and the scrollable area. Buttons raycast presses themselves; the scroller gets the engine
// stand-in's mouse messages through its collider.
using System;
using System.Linq;
using System.Reflection;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// A button: a press on its collider raises OnDownUIItem, the release OnUpUIItem; a release over it
/// is a click, which sends SendMessageOnClickMethodName (with the item as argument) to the first
/// object up from this one that has that method.
/// Like the toolkit's UI manager, presses are found by a raycast of their own in the frame's update,
/// after the scripts' mouse messages (so a piece that turns its collider off on its press lets the
/// press reach the button below it).
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
	public string SendMessageOnClickMethodName = "";

	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnUpUIItem;

	static GameObject manager;
	static tk2dUIItem pressed;

	static tk2dUIItem()
	{
		Engine.Resetting += () => { manager = null; pressed = null; };
	}

	void OnEnable()
	{
		if (manager == null)
		{
			manager = new GameObject("tk2dUIManager");
			DontDestroyOnLoad(manager);
			manager.AddComponent<Manager>();
		}
	}

	class Manager : MonoBehaviour
	{
		void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				pressed = UnderMouse();
				if (pressed != null && pressed.OnDownUIItem != null)
				{
					pressed.OnDownUIItem(pressed);
				}
			}
			else if (Input.GetMouseButtonUp(0) && pressed != null)
			{
				var item = pressed;
				pressed = null;
				if (item.OnUpUIItem != null)
				{
					item.OnUpUIItem(item);
				}
				if (UnderMouse() == item)
				{
					item.Click();
				}
			}
		}
	}

	/// <summary>The live button whose collider is the nearest one under the mouse, if any.</summary>
	static tk2dUIItem UnderMouse()
	{
		RaycastHit hit;
		var cam = Camera.main;
		if (cam == null || !Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
		{
			return null;
		}
		return hit.collider.gameObject.components.OfType<tk2dUIItem>().FirstOrDefault(i => i.isActiveAndEnabled);
	}

	void Click()
	{
		string method = SendMessageOnClickMethodName;
		if (string.IsNullOrEmpty(method) || destroyed)
		{
			return;
		}
		GameObject target = null;
		for (var t = transform; t != null && target == null; t = t.parent)
		{
			if (t.gameObject.components.Any(c => c is MonoBehaviour && HasMethod(c.GetType(), method)))
			{
				target = t.gameObject;
			}
		}
		if (target != null)
		{
			target.SendMessage(method, this);
		}
		else
		{
			Debug.LogError("tk2dUIItem " + name + ": no receiver for " + method);
		}
	}

	static bool HasMethod(Type type, string method)
	{
		for (; type != null; type = type.BaseType)
		{
			if (type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(m => m.Name == method && m.GetParameters().Length <= 1))
			{
				return true;
			}
		}
		return false;
	}
}

/// <summary>
/// Pages side by side, one shown at a time: the pages are `pages`, or else this object's children.
/// A drag across it (press and release on its collider) goes to the next or previous page.
/// A change of page calls OnChangedPage(scrollPage, pageObject, index) on the first script up the
/// parent chain that has it (an IScrollPage of the game).
/// </summary>
public class tk2dUIScrollPage : MonoBehaviour
{
	public GameObject[] pages;
	// World units between two pages, and the drag (in screen pixels) that turns a page.
	[SerializeField] float pageWidth = 9f;
	[SerializeField] float dragPixels = 60f;

	int currentPage;
	Vector3 pressedAt;
	bool pressed;

	GameObject[] Pages
	{
		get
		{
			if (pages != null && pages.Length > 0)
			{
				return pages;
			}
			var list = new GameObject[transform.childCount];
			for (int i = 0; i < list.Length; i++)
			{
				list[i] = transform.GetChild(i).gameObject;
			}
			return list;
		}
	}

	void Start()
	{
		Layout(false, 0);
	}

	/// <summary>Shows that page (kept inside the pages there are); staying on the same page does nothing.</summary>
	public void ChangePage(int index, bool animate, float time)
	{
		var list = Pages;
		if (list.Length > 0)
		{
			index = Math.Min(index, list.Length - 1);
		}
		index = Math.Max(0, index);
		if (index == currentPage)
		{
			return;
		}
		currentPage = index;
		Layout(animate, time);
		Notify(index < list.Length ? list[index] : null, index);
	}

	void Layout(bool animate, float time)
	{
		var list = Pages;
		for (int i = 0; i < list.Length; i++)
		{
			if (list[i] == null)
			{
				continue;
			}
			var t = list[i].transform;
			Vector3 to = t.localPosition;
			to.x = (i - currentPage) * pageWidth;
			HOTween.Kill(t);
			if (animate && time > 0)
			{
				HOTween.To(t, time, new TweenParms().Prop("localPosition", to).Ease(EaseType.EaseOutQuad));
			}
			else
			{
				t.localPosition = to;
			}
		}
	}

	void Notify(GameObject page, int index)
	{
		for (var t = transform; t != null; t = t.parent)
		{
			foreach (var c in t.gameObject.components.ToArray())
			{
				if (!(c is MonoBehaviour))
				{
					continue;
				}
				var m = c.GetType().GetMethod("OnChangedPage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					new[] { typeof(tk2dUIScrollPage), typeof(GameObject), typeof(int) }, null);
				if (m == null)
				{
					continue;
				}
				try
				{
					m.Invoke(c, new object[] { this, page, index });
				}
				catch (TargetInvocationException e)
				{
					Engine.LogException(e.InnerException);
				}
				return;
			}
		}
	}

	void OnMouseDown()
	{
		pressed = true;
		pressedAt = Input.mousePosition;
	}

	void OnMouseUp()
	{
		if (!pressed)
		{
			return;
		}
		pressed = false;
		float dx = Input.mousePosition.x - pressedAt.x;
		if (Math.Abs(dx) >= dragPixels)
		{
			ChangePage(currentPage + (dx < 0 ? 1 : -1), true, 0.3f);
		}
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	float contentLength;

	/// <summary>How long the scrolled content is, in world units.</summary>
	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; }
	}
}
