using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steps through frames on a SpriteRenderer or UI2DSprite. enabled doubles as the playing flag. A
/// negative framerate plays backwards and zero freezes.
/// </summary>
public class UI2DSpriteAtlasAnimation : MonoBehaviour
{
    public List<Sprite> frames;
    public bool ignoreTimeScale = true;
    public bool loop = true;

    // Cached values
    SpriteRenderer mUnitySprite;
    UI2DSprite mNguiSprite;
    int mIndex = 0;
    float mUpdate = 0f;
    public Sprite[] spriteList;

    [SerializeField] protected int framerate = 20;
    [SerializeField, HideInInspector] protected string mPrefix = string.Empty;

    /// <summary>
    /// Sprite name prefix.
    /// </summary>

    public string namePrefix
    {
        get
        {
            return mPrefix;
        }

        set
        {
            if (mPrefix != value)
            {
                mPrefix = value;
                // Rebuilds immediately, so frames must already be non-null.
                RebuildSpriteList();
            }
        }
    }

    ///// <summary>
    ///// Whether the animation is currently playing.
    ///// </summary>

    public bool isPlaying { get { return enabled; } }

    ///// <summary>
    ///// Animation framerate.
    ///// </summary>

    public int framesPerSecond { get { return framerate; } set { framerate = value; } }

    ///// <summary>
    ///// Play the sprite animation.
    ///// </summary>

    public void Play()
    {
        if (frames != null && frames.Count > 0)
        {
            if (!enabled && !loop)
            {
                // A stopped non-looping animation at its end rewinds to the first frame for its
                // direction.
                int next = (framerate > 0) ? mIndex + 1 : mIndex - 1;

                // If we're at the end of the animation, rewind it to the beginning
                if (next < 0 || next >= frames.Count) mIndex = (framerate < 0) ? frames.Count - 1 : 0;
            }
            enabled = true;
            UpdateSprite();
        }
    }

    [ContextMenu("RebuildSpriteList")]
    public void RebuildSpriteList()
    {
        frames.Clear();

        if(spriteList == null || spriteList.Length <= 0)
        {
            // Falls back to every sprite under Resources "animation" when no list is set.
            spriteList = Resources.LoadAll<Sprite>("animation");
        }

        if (spriteList != null)
        {
            // Automatically choose the sprites that match the name
            int count = spriteList.Length;

            for (int i = 0; i < count; ++i)
            {
                Sprite sp = spriteList[i];
                // An empty prefix keeps all sprites.
                if (string.IsNullOrEmpty(mPrefix) || sp.name.StartsWith(mPrefix))
                {
                    frames.Add(sp);
                }
            }
        }
    }

    ///// <summary>
    ///// Pause the animation.
    ///// </summary>

    public void Pause() { enabled = false; }

    ///// <summary>
    ///// Reset the animation to the beginning.
    ///// </summary>

    public void ResetToBeginning()
    {
        mIndex = (framerate < 0) ? frames.Count - 1 : 0;
        UpdateSprite();
    }

    ///// <summary>
    ///// Start playing the animation if it's not already.
    ///// </summary>

    void Start() { Play(); }

    ///// <summary>
    ///// Advance the sprite animation process.
    ///// </summary>

    void Update()
    {

        if (frames == null || frames.Count == 0)
        {
            enabled = false;
        }
        else if (framerate != 0)
        {
            float time = ignoreTimeScale ? RealTime.time : Time.time;

            // mUpdate is the next switch time. At 20 fps frames are 0.05 s apart, at most one per
            // Update.
            if (mUpdate < time)
            {
                mUpdate = time;

                int next = (framerate > 0) ? mIndex + 1 : mIndex - 1;

                if (!loop)
                {
                    if (next < 0 || next >= frames.Count)
                    {
                        enabled = false;
                        return;
                    }
                }

                // Wraps in both directions: next = -1 with 5 frames gives 4.
                mIndex = NGUIMath.RepeatIndex(next, frames.Count);
                UpdateSprite();
            }
        }
    }

    /// <summary>
    /// Update the visible sprite.
    /// </summary>

    void UpdateSprite()
    {
        // Components are looked up once. If neither exists, the animation disables itself.
        if (mUnitySprite == null && mNguiSprite == null)
        {
            mUnitySprite = GetComponent<SpriteRenderer>();
            mNguiSprite = GetComponent<UI2DSprite>();

            if (mUnitySprite == null && mNguiSprite == null)
            {
                enabled = false;

                return;
            }
        }

        float time = ignoreTimeScale ? RealTime.time : Time.time;
        // Abs keeps the next switch in the future for negative rates.
        if (framerate != 0) mUpdate = time + Mathf.Abs(1f / framerate);

        if (mUnitySprite != null)
       {
            mUnitySprite.sprite = frames[mIndex];
            }
        else if (mNguiSprite != null)
        {
            mNguiSprite.nextSprite = frames[mIndex];
        }
    }
}
