/*
 * Static DOTween and coroutine helpers that fade groups of sprites, UI images and text, restore
 * saved sprite alphas, count numbers up, and schedule callbacks. Delayed and frame-based callbacks
 * run as coroutines on one lazily created DummyMonobehaviour host. Fades are inserted at time 0 of
 * a Sequence so they play together. FadeAllSprites can record starting alphas as SpriteAlphaInfo,
 * and RestoreAllSpritesAlpha later tweens the sprites back to those alphas.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public static class TweenUtilities
{
	public class SpriteAlphaInfo
	{
		public SpriteRenderer _sprite;

		public float _originalAlpha;

		public SpriteAlphaInfo(SpriteRenderer sprite)
		{
			_sprite = sprite;
			_originalAlpha = sprite.color.a;
		}
	}

	public delegate void EmptyDelegate();

	public class DummyMonobehaviour : MonoBehaviour
	{
		private static DummyMonobehaviour _instance;

		public static DummyMonobehaviour Instance
		{
			get
			{
				// The check !_instance uses Unity's object test, so a host that has been destroyed
				// also counts as missing and a new one is created.
				if (!_instance)
				{
					CreateInstance();
				}
				return _instance;
			}
		}

		private void Awake()
		{
		}

		/// <summary>
		/// This hides MonoBehaviour.StopAllCoroutines and destroys the whole host object instead,
		/// which ends every coroutine on it. The next call to Instance then builds a new host.
		/// </summary>
		public new void StopAllCoroutines()
		{
			Destroy(gameObject);
		}

		public static DummyMonobehaviour CreateInstance()
		{
			if (_instance)
			{
				return _instance;
			}
			GameObject hostObject = new GameObject("DummyObject");
			_instance = hostObject.AddComponent<DummyMonobehaviour>();
			return _instance;
		}
	}

	public static Tween DOBrightness(this LensFlare flare, float endBrightness, float duration)
	{
		return DOTween.To(() => flare.brightness, delegate(float x)
		{
			flare.brightness = x;
		}, endBrightness, duration);
	}

	public static Coroutine RunAfterDelay(TweenCallback callback, float delayDuration)
	{
		// A delay of zero or less invokes the callback at once and returns null. Otherwise the
		// caller's stack trace and the active scene name are captured now, so that RunAfter can
		// report where a failing callback came from and can skip it after a scene change.
		if (delayDuration <= 0f)
		{
			callback.Invoke();
			return null;
		}
		string stackTrace = StackTraceUtility.ExtractStackTrace();
		return DummyMonobehaviour.Instance.StartCoroutine(RunAfter(delegate
		{
			callback.Invoke();
		}, delayDuration, SceneManager.GetActiveScene().name, stackTrace));
	}

	public static void RunAfterFrame(TweenCallback callback)
	{
		DummyMonobehaviour.Instance.StartCoroutine(RunFrame(delegate
		{
			callback.Invoke();
		}));
	}

	public static void RunAfterXFrame(TweenCallback callback, int frames)
	{
		DummyMonobehaviour.Instance.StartCoroutine(RunFrame(delegate
		{
			callback.Invoke();
		}, frames));
	}

	/// <summary>
	/// Waits for frameCount end-of-frame points and then calls the delegate. If frameCount is 0 or
	/// less, the delegate runs inside StartCoroutine itself. RunAfterFrame uses a count of 1.
	/// </summary>
	private static IEnumerator RunFrame(EmptyDelegate emptyDelegate, int frameCount = 1)
	{
		for (int i = 0; i < frameCount; i++)
		{
			yield return new WaitForEndOfFrame();
		}
		if (emptyDelegate != null)
		{
			emptyDelegate();
		}
	}

	/// <summary>
	/// Adds up scaled Time.deltaTime, one frame per step, until the sum reaches time. At 60 fps a
	/// time of 0.1 takes about six frames, and a time of 0 or less ends immediately.
	/// </summary>
	public static IEnumerator WaitForScaledSeconds(float time)
	{
		float wait = 0f;
		while (wait < time)
		{
			wait += Time.deltaTime;
			yield return 0;
		}
	}

	private static IEnumerator RunAfter(EmptyDelegate emptyDelegate, float delay, string callingScene, string trace)
	{
		yield return new WaitForSeconds(delay);
		// The callback runs only if the active scene still has the name that was captured when it
		// was scheduled. Exceptions are logged together with that stack trace and do not
		// propagate.
		if (emptyDelegate != null && callingScene == SceneManager.GetActiveScene().name)
		{
			try
			{
				emptyDelegate();
			}
			catch (System.Exception ex)
			{
				Debug.LogError(ex.ToString());
				Debug.LogError(ex.StackTrace);
				Debug.LogError("Original Caller: ");
				Debug.LogError(trace);
			}
		}
	}

	public static Sequence FadeAllSprites(GameObject inObject, float newAlpha, float duration, List<SpriteRenderer> ignoredRenderers = null)
	{
		List<SpriteAlphaInfo> list = new List<SpriteAlphaInfo>();
		return FadeAllSprites(inObject, newAlpha, duration, ref list, ignoredRenderers);
	}

	/// <summary>
	/// The caller must pass a non-null outInfo. Each SpriteRenderer that is not ignored has its
	/// current alpha recorded before its fade is added. TextMesh components are faded as well, but
	/// they are neither filtered nor recorded.
	/// </summary>
	public static Sequence FadeAllSprites(GameObject inObject, float newAlpha, float duration, ref List<SpriteAlphaInfo> outInfo, List<SpriteRenderer> ignoredRenderers = null)
	{
		SpriteRenderer[] spriteRenderers = inObject.GetComponentsInChildren<SpriteRenderer>();
		Sequence sequence = DOTween.Sequence();
		foreach (SpriteRenderer spriteRenderer in spriteRenderers)
		{
			if (ignoredRenderers != null && ignoredRenderers.Contains(spriteRenderer))
			{
				continue;
			}
			outInfo.Add(new SpriteAlphaInfo(spriteRenderer));
			sequence.Insert(0f, spriteRenderer.DOFade(newAlpha, duration));
		}
		TextMesh[] textMeshes = inObject.GetComponentsInChildren<TextMesh>();
		foreach (TextMesh textMesh in textMeshes)
		{
			sequence.Insert(0f, ColourTools.DOFade(textMesh, newAlpha, duration));
		}
		return sequence;
	}

	public static Sequence FadeAllImagesText(GameObject inObject, float newAlpha, float duration, params GameObject[] ignoredObjects)
	{
		Image[] images = inObject.GetComponentsInChildren<Image>();
		Sequence sequence = DOTween.Sequence();
		foreach (Image image in images)
		{
			// Ignored objects match by exact GameObject, so components on their children are still
			// faded.
			if (System.Array.IndexOf(ignoredObjects, image.gameObject) >= 0)
			{
				continue;
			}
			// A duration of zero or less sets the alpha at once and adds no tween, so the returned
			// Sequence can be empty.
			if (duration <= 0f)
			{
				ColourTools.SetAlpha(image, newAlpha);
			}
			else
			{
				sequence.Insert(0f, image.DOFade(newAlpha, duration));
			}
		}
		Text[] texts = inObject.GetComponentsInChildren<Text>();
		foreach (Text text in texts)
		{
			if (System.Array.IndexOf(ignoredObjects, text.gameObject) >= 0)
			{
				continue;
			}
			if (duration <= 0f)
			{
				ColourTools.SetAlpha(text, newAlpha);
			}
			else
			{
				sequence.Insert(0f, text.DOFade(newAlpha, duration));
			}
		}


		TextMeshProUGUI[] labels = inObject.GetComponentsInChildren<TextMeshProUGUI>();
		foreach (TextMeshProUGUI tmp in labels)
		{
			if (System.Array.IndexOf(ignoredObjects, tmp.gameObject) >= 0)
			{
				continue;
			}
			if (duration <= 0)
			{
				ColourTools.SetAlpha(tmp, newAlpha);
			}
			else
			{
				sequence.Insert(0, ShortcutExtensions46.DOFade(tmp, newAlpha, duration));
			}
		}

		return sequence;
	}

	/// <summary>
	/// Fades the direct children in one after another, and the previous child fades to 0 alongside
	/// each new one. With children A, B and C, duration 1 and interval 0.5: A fades in from 0 to 1
	/// s, B from 1.5 to 2.5 s while A fades out, and C from 3 to 4 s while B fades out.
	/// </summary>
	public static Sequence FadeInSequence(GameObject inObject, float newAlpha, float duration, float interval, List<SpriteRenderer> ignoredRenderers = null)
	{
		Sequence sequence = DOTween.Sequence();
		GameObject lastWaveMember = null;
		for (int i = 0; i < inObject.transform.childCount; i++)
		{
			List<SpriteAlphaInfo> outInfo = new List<SpriteAlphaInfo>();
			GameObject child = inObject.transform.GetChild(i).gameObject;
			sequence.Append(FadeAllSprites(child, newAlpha, duration, ref outInfo, ignoredRenderers));
			if (lastWaveMember != null)
			{
				sequence.Join(FadeAllSprites(lastWaveMember, 0f, duration, ref outInfo, ignoredRenderers));
			}
			lastWaveMember = child;
			// No interval follows the last child, or a step in which neither fade recorded any
			// sprite.
			if (outInfo.Count > 0 && i < inObject.transform.childCount - 1)
			{
				sequence.AppendInterval(interval);
			}
		}
		return sequence;
	}

	public static Sequence RestoreAllSpritesAlpha(List<SpriteAlphaInfo> alphaInfo, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		bool isFirst = true;
		// The first fade is appended and the rest are inserted at 0. On an empty Sequence both
		// start at 0, so all sprites return together. An empty list gives an empty Sequence.
		foreach (SpriteAlphaInfo item in alphaInfo)
		{
			if (isFirst)
			{
				sequence.Append(item._sprite.DOFade(item._originalAlpha, duration));
				isFirst = false;
			}
			else
			{
				sequence.Insert(0f, item._sprite.DOFade(item._originalAlpha, duration));
			}
		}
		return sequence;
	}

	public static Sequence TweenNumberText(Text textElement, int endValue, float duration)
	{
		Sequence sequence = DOTween.Sequence();
		// The getter always returns 0, so the text counts from 0 up to endValue in whole numbers,
		// following the tween's easing.
		sequence.Append(DOTween.To(() => 0, delegate(int value)
		{
			textElement.text = value.ToString();
		}, endValue, duration));
		return sequence;
	}

	public static void SequentialEmit(this ParticleSystem par, int numberOfTimes, int particleCount, float delay)
	{
		// With 3 emissions and a delay of 0.2, emissions happen at 0, 0.2 and 0.4 s. The first
		// runs synchronously, and the later ones are skipped if the scene changes.
		for (int i = 0; i < numberOfTimes; i++)
		{
			TweenCallback callback = delegate
			{
				par.Emit(particleCount);
			};
			RunAfterDelay(callback, delay * i);
		}
	}

	public static Tween MoveByOffset(GameObject objectToMove, Vector3 offset, float duration)
	{
		// The destination is fixed from the position at call time, so later movement of the object
		// does not change the target.
		Vector3 destination = objectToMove.transform.position + offset;
		return objectToMove.transform.DOMove(destination, duration, false);
	}

	public static Tweener DOText(this TextMeshProUGUI target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
	{
		return DOTween.To(() => target.text, delegate(string x)
		{
			target.text = x;
		}, endValue, duration).SetOptions(richTextEnabled, scrambleMode, scrambleChars).SetTarget(target);
	}


	public static Tween DOFade(this VideoPlayer videoPlayer, float endAlpha, float duration)
	{
		// Each update also resets the target camera's culling matrix, transparency sort settings
		// and projection matrix, when a target camera is set.
		return DOTween.To(() => videoPlayer.targetCameraAlpha, delegate(float value)
		{
			videoPlayer.targetCameraAlpha = value;
			if (videoPlayer.targetCamera != null)
			{
				videoPlayer.targetCamera.ResetCullingMatrix();
				videoPlayer.targetCamera.ResetTransparencySortSettings();
				videoPlayer.targetCamera.ResetProjectionMatrix();
			}
		}, endAlpha, duration);
	}
}
