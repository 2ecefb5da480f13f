// Stands in for NGUI's TypewriterEffect and UISpriteAnimation: a label's text shown a character at a time, and a sprite stepping through its atlas frames.
using System.Collections.Generic;
using UnityEngine;

public class TypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 20;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    UILabel mLabel;
    string mFullText = "";
    int mOffset;
    float mNextChar;
    bool mActive;

    public bool isActive { get { return mActive; } }

    // Starts over on the label's present text.
    public void ResetToBeginning()
    {
        // Nothing is typed until ResetToBeginning is called, unlike NGUI's TypewriterEffect, which
        // starts by itself when enabled.
        mLabel = GetComponent<UILabel>();
        mFullText = mLabel.text;
        mOffset = 0;
        mNextChar = Time.time;
        mActive = true;
        mLabel.text = "";
    }

    void Update()
    {
        if (!mActive) return;
        // Every character waits the same 1/charsPerSecond; NGUI adds pauses after periods and new
        // lines.
        while (mOffset < mFullText.Length && mNextChar <= Time.time)
        {
            ++mOffset;
            mNextChar += 1f / Mathf.Max(1, charsPerSecond);
        }
        // Tags count as characters here, so the text can stop inside one; NGUI skips tags whole.
        mLabel.text = mFullText.Substring(0, mOffset);
        if (mOffset >= mFullText.Length) Finish();
    }

    public void Finish()
    {
        if (!mActive) return;
        mActive = false;
        mOffset = mFullText.Length;
        mLabel.text = mFullText;
        EventDelegate.Execute(onFinished);
    }
}

public class UISpriteAnimation : MonoBehaviour
{
    public delegate void RoundEnd(int round);

    public int framesPerSecond = 30;
    public string namePrefix = "";
    public bool loop = true;
    public event RoundEnd OnRoundEndEvent;
    UISprite mSprite;
    List<string> mFrames = new List<string>();
    float mDelta;
    int mIndex;
    int mRound;

    // The frames are the atlas's sprites whose names start with namePrefix, in name order.
    void Start()
    {
        mSprite = GetComponent<UISprite>();
        if (mSprite == null || mSprite.atlas == null) return;
        foreach (UISpriteData sd in mSprite.atlas.spriteList)
            if (sd.name.StartsWith(namePrefix)) mFrames.Add(sd.name);
        mFrames.Sort(string.CompareOrdinal);
    }

    void Update()
    {
        if (mFrames.Count == 0 || framesPerSecond <= 0) return;
        mDelta += Time.deltaTime;
        float rate = 1f / framesPerSecond;
        while (mDelta >= rate)
        {
            mDelta -= rate;
            if (++mIndex >= mFrames.Count)
            {
                mIndex = 0;
                ++mRound;
                if (OnRoundEndEvent != null) OnRoundEndEvent(mRound);
                if (!loop) { enabled = false; return; }
            }
            mSprite.spriteName = mFrames[mIndex];
        }
    }
}
