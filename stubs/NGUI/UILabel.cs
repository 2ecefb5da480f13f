// Stands in for NGUI's UILabel, UIFont and NGUIText: a text widget that keeps its text and lays it out by a fixed glyph size.
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUIText
{
    public enum Alignment { Automatic, Left, Center, Right, Justified }
}

public class UIFont : MonoBehaviour
{
    // A font that stands for another one.
    public UIFont replacement;
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8, Outline8AndShadow }
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    static readonly Regex Tag = new Regex(@"\[([0-9a-fA-F]{6}|-|/?[bisu])\]");

    [SerializeField] protected string mText = "";
    [SerializeField] protected int mFontSize = 16;
    [SerializeField] protected int mSpacingY;
    [SerializeField] protected Overflow mOverflow = Overflow.ShrinkContent;
    public UIFont bitmapFont;
    public Effect effectStyle;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;
    public NGUIText.Alignment alignment;
    string mProcessed = "";

    public string text { get { return mText; } set { mText = value ?? ""; Layout(); } }
    public int fontSize { get { return mFontSize; } set { mFontSize = value; Layout(); } }
    public int spacingY { get { return mSpacingY; } set { mSpacingY = value; Layout(); } }
    public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; Layout(); } }
    // The text as shown: wrapped to the width and, when clamped, cut to the lines that fit.
    public string processedText { get { return mProcessed; } }

    public override int width { get { return mWidth; } set { base.width = value; Layout(); } }
    public override int height { get { return mHeight; } set { base.height = value; Layout(); } }

    void Awake() { Layout(); }

    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        Overflow o = mOverflow;
        mOverflow = Overflow.ResizeFreely;
        Layout();
        mOverflow = o;
    }

    // Glyphs are half the font size wide, full width for East Asian characters; tags take no room.
    int GlyphWidth(char c) { return c >= '\u2E80' ? mFontSize : (mFontSize + 1) / 2; }

    void Layout()
    {
        int lineHeight = mFontSize + mSpacingY;
        int maxWidth = mOverflow == Overflow.ResizeFreely ? int.MaxValue : mWidth;
        int maxLines = mOverflow == Overflow.ClampContent ? Mathf.Max(1, (mHeight + mSpacingY) / Mathf.Max(1, lineHeight)) : int.MaxValue;
        StringBuilder sb = new StringBuilder();
        int lines = 1, x = 0, widest = 0;
        for (int i = 0; i < mText.Length; ++i)
        {
            Match m = Tag.Match(mText, i);
            if (m.Success && m.Index == i) { sb.Append(m.Value); i += m.Length - 1; continue; }
            char c = mText[i];
            int w = c == '\n' ? 0 : GlyphWidth(c);
            if (c == '\n' || (x > 0 && x + w > maxWidth))
            {
                if (lines == maxLines) break;
                ++lines;
                sb.Append('\n');
                x = 0;
                if (c == '\n') continue;
            }
            sb.Append(c);
            x += w;
            widest = Mathf.Max(widest, x);
        }
        mProcessed = sb.ToString();
        int h = lines * lineHeight - mSpacingY;
        if (mOverflow == Overflow.ResizeFreely) SetSize(Mathf.Max(widest, 1), h);
        else if (mOverflow == Overflow.ResizeHeight) SetSize(mWidth, h);
    }
}
