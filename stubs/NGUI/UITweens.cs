// Stand-in for NGUI's tweens and typewriter (UITweener, TweenAlpha, TweenPosition, TypewriterEffect): they advance in the frame loop on unscaled time, as NGUI's do.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float mFactor;
	bool mPlaying;

	public void PlayForward() { mPlaying = true; enabled = true; }
	public void ResetToBeginning() { mFactor = 0f; OnUpdate(0f); }
	protected abstract void OnUpdate(float factor);

	void Update()
	{
		if (!mPlaying) return;
		mFactor = duration > 0f ? Mathf.Min(1f, mFactor + Time.unscaledDeltaTime / duration) : 1f;
		OnUpdate(mFactor);
		if (mFactor < 1f) return;
		// Finishing clears only the playing flag and leaves the component enabled. NGUI instead
		// disables a tween that plays once when it ends.
		mPlaying = false;
		EventDelegate.Execute(onFinished);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void OnUpdate(float factor)
	{
		var rect = GetComponent<UIRect>();
		if (rect != null) rect.alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float factor) => transform.localPosition = from + (to - from) * factor;
}

// Shows its label's text a few characters at a time, then runs onFinished.
public class TypewriterEffect : MonoBehaviour
{
	public int charsPerSecond = 20;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	string mFullText;
	float mShown;
	bool mReset, mActive;

	void OnEnable() => ResetToBeginning();
	public void ResetToBeginning() { mReset = true; mActive = true; }

	void Update()
	{
		if (!mActive) return;
		var label = GetComponent<UILabel>();
		if (mReset) { mReset = false; mFullText = label.text ?? ""; mShown = 0f; }
		mShown = Mathf.Min(mFullText.Length, mShown + Time.unscaledDeltaTime * charsPerSecond);
		label.text = mFullText.Substring(0, (int)mShown);
		if ((int)mShown < mFullText.Length) return;
		mActive = false;
		EventDelegate.Execute(onFinished);
	}
}
