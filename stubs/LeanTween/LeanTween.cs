// Stand-in for the LeanTween tweening plug-in: tweens move a value from the value it has when the
// delay has passed (or the setFrom value) to the target, one step a frame, shaped by their ease
// (easeInCubic, easeOutCubic, easeOutElastic, easeShake; any other is linear), then call their
// on-complete. A hidden behaviour, kept across scenes, advances them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { notUsed, linear, easeInCubic, easeOutCubic, easeOutElastic, easeShake }

public class LTDescr
{
	public int id { get; internal set; }
	internal GameObject target;
	internal float time, delay, passed;
	internal int createdFrame;
	internal LeanTweenType ease;
	internal bool started, hasFrom, recursive = true;
	internal Vector3 from, to;
	internal Func<Vector3> get;
	internal Action<Vector3> set;
	internal Action onComplete;

	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setFrom(float from) { return setFrom(new Vector3(from, 0f, 0f)); }
	public LTDescr setFrom(Vector3 from) { this.from = from; hasFrom = true; return this; }
	public LTDescr setRecursive(bool useRecursion) { recursive = useRecursion; return this; }
}

public static class LeanTween
{
	private static readonly List<LTDescr> tweens = new List<LTDescr>();
	private static int lastId;
	private static GameObject runner;

	static LeanTween()
	{
		Host.Resetting += () =>
		{
			tweens.Clear();
			lastId = 0;
			runner = null;
		};
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, to, () => t.position, v => t.position = v);
	}

	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		return Add(rectTrans.gameObject, time, to, () => rectTrans.localPosition, v => rectTrans.localPosition = v);
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { return scale(gameObject.transform, to, time); }

	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { return scale((Transform)rectTrans, to, time); }

	private static LTDescr scale(Transform t, Vector3 to, float time)
	{
		return Add(t.gameObject, time, to, () => t.localScale, v => t.localScale = v);
	}

	// Euler angles are read in (-180, 180], so a tween to -17 or 17 degrees turns the short way.
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		return Add(gameObject, time, to, () => Signed(t.eulerAngles), v => t.eulerAngles = v);
	}

	// A RectTransform turns about z to the given angle.
	public static LTDescr rotate(RectTransform rectTrans, float to, float time)
	{
		return Add(rectTrans.gameObject, time, new Vector3(to, 0f, 0f), () => new Vector3(Signed(rectTrans.eulerAngles).z, 0f, 0f),
			v => rectTrans.eulerAngles = new Vector3(rectTrans.eulerAngles.x, rectTrans.eulerAngles.y, v.x));
	}

	// Sprite renderers of the object (and of its children unless setRecursive(false)).
	public static LTDescr alpha(GameObject gameObject, float to, float time)
	{
		return Alpha<SpriteRenderer>(gameObject, to, time, r => r.color, (r, c) => r.color = c);
	}

	// UI graphics of the object (and of its children unless setRecursive(false)).
	public static LTDescr alpha(RectTransform rectTrans, float to, float time)
	{
		return Alpha<Graphic>(rectTrans.gameObject, to, time, g => g.color, (g, c) => g.color = c);
	}

	private static LTDescr Alpha<T>(GameObject go, float to, float time, Func<T, Color> getColor, Action<T, Color> setColor)
	{
		LTDescr d = Add(go, time, new Vector3(to, 0f, 0f), null, null);
		d.get = () =>
		{
			T[] all = Targets<T>(go, d.recursive);
			return new Vector3(all.Length > 0 ? getColor(all[0]).a : 1f, 0f, 0f);
		};
		d.set = v =>
		{
			foreach (T c in Targets<T>(go, d.recursive))
			{
				Color k = getColor(c);
				k.a = v.x;
				setColor(c, k);
			}
		};
		return d;
	}

	public static LTDescr delayedCall(float delayTime, Action callback)
	{
		return Add(null, delayTime, Vector3.zero, null, null).setOnComplete(callback);
	}

	public static void cancel(int uniqueId) { tweens.RemoveAll(d => d.id == uniqueId); }

	public static void cancel(GameObject gameObject) { tweens.RemoveAll(d => ReferenceEquals(d.target, gameObject)); }

	public static void cancel(GameObject gameObject, int uniqueId) { tweens.RemoveAll(d => d.id == uniqueId && ReferenceEquals(d.target, gameObject)); }

	public static bool isTweening(int uniqueId) { return tweens.Exists(d => d.id == uniqueId); }

	private static LTDescr Add(GameObject target, float time, Vector3 to, Func<Vector3> get, Action<Vector3> set)
	{
		if (runner == null)
		{
			runner = new GameObject("~LeanTween", typeof(Runner));
			UnityEngine.Object.DontDestroyOnLoad(runner);
		}
		LTDescr d = new LTDescr { id = ++lastId, target = target, time = time, to = to, get = get, set = set, createdFrame = Time.frameCount };
		tweens.Add(d);
		return d;
	}

	private static T[] Targets<T>(GameObject go, bool recursive)
	{
		if (recursive)
			return go.GetComponentsInChildren<T>(true);
		T own = go.GetComponent<T>();
		return own == null ? new T[0] : new[] { own };
	}

	// The share of the way from the start to the target at time t (0 to 1): cubic eases start or end
	// slowly; elastic overshoots the target and settles on it; shake swings past the target and back,
	// dying away, and ends where it started.
	private static float Ease(LeanTweenType ease, float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeInCubic: return t * t * t;
			case LeanTweenType.easeOutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
			case LeanTweenType.easeOutElastic: return t >= 1f ? 1f : 1f - (float)(Math.Pow(2, -10 * t) * Math.Cos(t * 2 * Math.PI / 0.3));
			case LeanTweenType.easeShake: return 2f * (1f - t) * (float)Math.Sin(t * 3 * Math.PI);
			default: return t;
		}
	}

	private static float Signed(float degrees) { return degrees > 180f ? degrees - 360f : degrees; }

	private static Vector3 Signed(Vector3 euler) { return new Vector3(Signed(euler.x), Signed(euler.y), Signed(euler.z)); }

	// A tween advances from the frame after the one that created it; one whose object was destroyed
	// is dropped without its on-complete.
	private class Runner : MonoBehaviour
	{
		private void Update()
		{
			foreach (LTDescr d in tweens.ToArray())
			{
				if (!tweens.Contains(d) || d.createdFrame == Time.frameCount)
					continue;
				if (!(d.target is null) && d.target == null)
				{
					tweens.Remove(d);
					continue;
				}
				d.passed += Time.deltaTime;
				if (d.passed < d.delay - 1e-4f)
					continue;
				if (!d.started)
				{
					d.started = true;
					if (!d.hasFrom && d.get != null)
						d.from = d.get();
				}
				float t = d.time <= 0f ? 1f : Mathf.Clamp01((d.passed - d.delay) / d.time);
				if (t > 1f - 1e-4f)
					t = 1f;
				d.set?.Invoke(d.from + (d.to - d.from) * Ease(d.ease, t));
				if (t < 1f)
					continue;
				tweens.Remove(d);
				try
				{
					d.onComplete?.Invoke();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
			}
		}
	}
}
