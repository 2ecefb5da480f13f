/*
 * Lays out text mixed with emoticons within a width of ContentLength. Setting Text splits the
 * string into plain runs and bracketed tokens that name sprites in BaseSprite's atlas. Each piece
 * is cloned from BaseLabel or BaseSprite under RootNode and placed left to right, wrapping onto
 * new lines, and a text run that overflows is split character by character. Widgets are tracked
 * per line, and those lists drive width checks, vertical placement and GetTotalHeight. The two
 * hidden templates also act as measuring tools, so their x scale sets every width.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

//所见即所得
public class UIMixLabel : MonoBehaviour
{
    /// <summary>
    /// Template cloned for each text run. It is also filled with text briefly to measure widths.
    /// </summary>
    public UILabel BaseLabel;
    public UISprite BaseSprite;
    public GameObject RootNode;

    [SerializeField] private string mText;

    /// <summary>
    /// Maximum line width, compared against widths already multiplied by the templates' x scale.
    /// </summary>
    public int ContentLength = 200;

    public int ImgPadding = 5;

    //换行的高度
    public int LinePadding = 5;

    /// <summary>
    /// Zero-based index of the line being filled. It only grows until Clean resets it.
    /// </summary>
    private int mLine;

    //是否进行换行
    private bool bToNextLine;

    /// <summary>
    /// Every widget created, in order. The top entry is the previous widget, which positions the
    /// next one, and Clean destroys them all.
    /// </summary>
    private Stack<UIWidget> mValStack = new Stack<UIWidget>();

    /// <summary>
    /// Maps each line index to its widgets in creation order.
    /// </summary>
    private Dictionary<int, List<UIWidget>> mLineWidgetDic = new Dictionary<int, List<UIWidget>>();

    public bool IsAllowMultiLine = true;

    //开始结束标识
    private string StartStr = "[";
    private string EndStr = "]";

    //消息类型
    public ChatInfoType chatType = ChatInfoType.none;

    void Awake()
    {
        Init();
    }

    private void Init()
    {
        // A left pivot makes localPosition.x the widget's left edge, which the x-plus-width
        // placement in Create relies on.
        BaseLabel.pivot = UIWidget.Pivot.Left;
        // Free resizing lets the label's width follow its text, which GetLengthInLabel depends on.
        BaseLabel.overflowMethod = UILabel.Overflow.ResizeFreely;
        BaseSprite.pivot = UIWidget.Pivot.Left;
        NGUITools.SetActive(BaseLabel.gameObject, false);
        NGUITools.SetActive(BaseSprite.gameObject, false);
        if (null == RootNode)
        {
            RootNode = this.gameObject;
        }
    }

    public string Text
    {
        get
        {
            return mText;
        }
        set
        {
            // Init is repeated so the templates are set up even when the setter runs before Awake.
            // Clean then removes the previous widgets, so each assignment rebuilds from scratch.
            Init();
            Clean();
            mText = value;
            List<string> rstStr = Analysic(mText);
            foreach (string str in rstStr)
            {
                if (IsEnableSpriteStr(str))
                {
                    // Strips the surrounding brackets to get the sprite name.
                    string valName = str.Substring(1, (str.Length - 2));
                    CreateAuto<UISprite>(BaseSprite.gameObject, valName);
                }
                else
                {
                    CreateAuto<UILabel>(BaseLabel.gameObject, str);
                }
            }
        }
    }

    /// <summary>
    /// chatType only affects labels created afterwards, so it should be set before Text.
    /// </summary>
    public void SetType(ChatInfoType type)
    {
        this.chatType = type;
    }

    [ContextMenu("Clean")]
    public void Clean()
    {
        foreach (var item in mValStack)
        {
            // Entries destroyed elsewhere show as null and are skipped.
            if (null == item)
            {
                continue;
            }
            DestroyImmediate(item.gameObject);
        }
        mValStack.Clear();
        mLineWidgetDic.Clear();
        mLine = 0;
    }

    private void CreateAuto<T>(GameObject valObj, string val) where T : UIWidget
    {
        int valedLen = GetLengthInLabel(val);
        int lineedLen = GetLineLength(mLine);

        // For example, with ContentLength 200 and 150 already used, a label measuring 60 at scale
        // 1 does not fit in the remaining 50 and goes to CreateLabelSwitchLine.
        int surplusLen = ContentLength - lineedLen;
        // The template's component is used only to pick a branch by type; no widget is created
        // here.
        T type = valObj.GetComponent<T>();
        // Label width is scaled by the template's x scale here, as in CreateLabelSwitchLine.
        if ((type is UISprite && surplusLen < GetSpriteWidth()) || (type is UILabel && surplusLen < valedLen * BaseLabel.transform.localScale.x))
        {
            if (type is UILabel)
            {
                CreateLabelSwitchLine<T>(valObj, val);
            }
            else if (type is UISprite)
            {
                // A sprite that does not fit starts a new line whole, without a check that it fits
                // there.
                bToNextLine = true;
                mLine++;
                // 下一行有足够空间放入说明
                Create<T>(valObj, val);
            }
        }
        else
        {
            Create<T>(valObj, val);
        }
    }

    /// <summary>
    /// Places the longest prefix of val that fits on the current line, moves to the next line, and
    /// recurses on the remainder.
    /// </summary>
    private void CreateLabelSwitchLine<T>(GameObject valObj, string val) where T : UIWidget
    {
        int lineLen = GetLineLength(mLine);
        int surplusLen = ContentLength - lineLen;
        int valedLen = GetLengthInLabel(val);

        if (valedLen * BaseLabel.transform.localScale.x <= surplusLen)
        {
            this.Create<T>(valObj, val);
            return;
        }

        // Prefixes are measured one character longer each time. For example, with 50 left and
        // characters 12 wide, the prefix of 5 measures 60 at i = 4, so 4 characters stay on this
        // line.
        int lastCreatePos = 0;
        for (int i = 0; i < val.Length; i++)
        {
            if (GetLengthInLabel(val.Substring(0, i + 1)) * BaseLabel.transform.localScale.x > surplusLen)
            {
                // When even one character does not fit (i = 0), this empty prefix creates nothing,
                // and the whole string moves to the next line.
                Create<T>(valObj, val.Substring(0, i));
                bToNextLine = true;
                mLine++;
                lastCreatePos = i;
                break;
            }
        }
        //有剩余长度，则把剩余创建
        if (val.Length != lastCreatePos)
        {
            string newVal = val.Substring(lastCreatePos, val.Length - lastCreatePos);
            if (!string.IsNullOrEmpty(newVal))
            {
                this.CreateLabelSwitchLine<T>(valObj, newVal);
            }
        }
    }

    /// <summary>
    /// Clones the template under RootNode, fills it, and sizes it pixel-perfect. It then places the
    /// clone relative to the previous widget or at the start of a new line, and records it for its
    /// line.
    /// </summary>
    private void Create<T>(GameObject valObj, string val) where T : UIWidget
    {
        if (string.IsNullOrEmpty(val) || !valObj)
        {
            return;
        }
        // The template's scale is saved and restored on the clone after pixel-perfect sizing.
        Vector3 valScale = valObj.transform.localScale;
        GameObject childObj = NGUITools.AddChild(RootNode, valObj);

        childObj.SetActive(true);

        T create = childObj.GetComponent<T>();
        if (null == create) { return; }

        if (create is UILabel)
        {
            create.gameObject.GetComponent<UILabel>().text = val;
        }
        else if (create is UISprite)
        {
            create.gameObject.GetComponent<UISprite>().spriteName = val;
        }
        // Pixel-perfect sizing sets width to the content before that width is used to place the
        // next widget.
        create.MakePixelPerfect();
        create.MarkAsChanged();

        UIWidget previous = null;
        if (mValStack.Count != 0)
        {
            previous = mValStack.Peek();
        }
        // The first widget keeps the position the clone received when added under RootNode.
        if (null != previous)
        {
            if (bToNextLine)
            {
                if (create is UILabel)
                {
                    create.transform.localPosition = new Vector3(0, -(BaseLabel.height + LinePadding) * mLine, this.transform.localPosition.z);
                }
                else
                {
                    create.transform.localPosition = new Vector3(0, -(GetSpriteWidth() + LinePadding) * mLine, this.transform.localPosition.z);
                }

                create.gameObject.SetActive(IsAllowMultiLine);
            }
            else
            {
                // Same-line x is the previous x plus its scaled width, with ImgPadding added when
                // either neighbour is a sprite. For example, a label at 0 with width 40 followed
                // by a sprite puts the sprite at 45, while label after label gets no gap.
                if (previous is UILabel)
                {
                    int imgP = 0;
                    if (create is UISprite)
                    {
                        imgP = ImgPadding;
                    }
                    create.transform.localPosition = new Vector3(previous.transform.localPosition.x + previous.width * previous.transform.localScale.x + imgP,
                                                    previous.transform.localPosition.y,
                                                    previous.transform.localPosition.z);
                }
                else if (previous is UISprite)
                {
                    create.transform.localPosition = new Vector3(previous.transform.localPosition.x + previous.width * previous.transform.localScale.x + ImgPadding,
                                                    previous.transform.localPosition.y,
                                                    previous.transform.localPosition.z);
                }
            }
        }

        //判断消息类型，确保消息颜色和标识
        if (create is UILabel)
        {
            if (chatType == ChatInfoType.system) //系统消息
            {
                UIHelper.SetRedBrown(create.gameObject.GetComponent<UILabel>());
            }
            else if (chatType == ChatInfoType.normal)
            {
                UIHelper.SetDeepBlue(create.gameObject.GetComponent<UILabel>());
            }
        }

        childObj.transform.localScale = valScale;
        // With multi-line off, overflow widgets are still created and tracked, only left inactive.
        if (!IsAllowMultiLine && mLine > 0)
        {
            create.gameObject.SetActive(false);
        }
        mValStack.Push(create);
        AddContent(mLine, create);
        ResetPos(mLine);
        bToNextLine = false;
    }

    private void ResetPos(int line)
    {
        List<UIWidget> writeList;
        foreach (var key in mLineWidgetDic.Keys)
        {
            if (IsContainEmotion(key))
            {
                if (!mLineWidgetDic.TryGetValue(line, out writeList))
                {
                    return;
                }
                foreach (var item in writeList)
                {
                    if (IsAllowMultiLine)
                        item.transform.localPosition = new Vector3(item.transform.localPosition.x, -(GetSpriteWidth() + LinePadding) * mLine, this.transform.localPosition.z);
                }

            }
        }
    }

    //是否含有表情
    private bool IsContainEmotion(int line)
    {
        List<UIWidget> writeList;
        if (mLineWidgetDic.TryGetValue(line, out writeList))
        {
            foreach (var item in writeList)
            {
                if (item is UISprite)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sums the scaled widths plus one ImgPadding per gap, with no check of neighbour types. For
    /// example, widths 40 and 30 at scale 1 with padding 5 give 75. An unknown line gives 0.
    /// </summary>
    private int GetLineLength(int line)
    {
        List<UIWidget> writeList;
        int len = 0;
        if (mLineWidgetDic.TryGetValue(line, out writeList))
        {
            foreach (var item in writeList)
            {
                if (item is UISprite)
                    len += Mathf.RoundToInt(item.width * BaseSprite.transform.localScale.x);
                else if (item is UILabel)
                {

                    len += Mathf.RoundToInt(item.width * BaseLabel.transform.localScale.x);
                }

            }
            len += (writeList.Count - 1) * ImgPadding;
        }
        return len;
    }

    /// <summary>
    /// 得到这行发送行的宽度
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    private int GetLineWidth(int line)
    {
        List<UIWidget> writeList;
        int len = 0;
        if (mLineWidgetDic.TryGetValue(line, out writeList))
        {
            foreach (var item in writeList)
            {
                if (item is UISprite)
                    return GetSpriteWidth();
                else if (item is UILabel)
                {
                    len = item.height;
                }
            }
            len += LinePadding;
        }
        return len;
    }

    private int SurplusLength(int line)
    {
        int lineLen = GetLineLength(line);
        return ContentLength - lineLen;
    }

    private void AddContent(int line, UIWidget content)
    {
        List<UIWidget> writeList;
        if (!mLineWidgetDic.TryGetValue(line, out writeList))
        {
            writeList = new List<UIWidget>();
        }
        writeList.Add(content);
        mLineWidgetDic[line] = writeList;
    }

    /// <summary>
    /// 获取当前图片和UILable对应的宽度
    /// </summary>
    /// <returns></returns>
    protected int GetSpriteWidth()
    {
        var scale = BaseSprite.transform.localScale;
        BaseSprite.MakePixelPerfect();
        BaseSprite.transform.localScale = scale;
        return Mathf.RoundToInt(BaseSprite.width * BaseSprite.transform.localScale.x);
    }

    /// <summary>
    /// 得到当前文本对应的宽度
    /// </summary>
    /// <param name="text"></param>
    /// <returns></returns>
    protected int GetLengthInLabel(string text)
    {
        NGUITools.SetActive(BaseLabel.gameObject, true);
        BaseLabel.text = text;
        BaseLabel.MakePixelPerfect();
        int len = BaseLabel.width;
        BaseLabel.text = string.Empty;
        NGUITools.SetActive(BaseLabel.gameObject, false);
        return len;
    }


    //获取 整个文本f总高度
    public int GetTotalHeight()
    {
        int height = 0;

        foreach (var key in mLineWidgetDic.Keys)
        {
            height += GetLineWidth(key);
        }

        return height + Mathf.RoundToInt((mLine + 1)) * LinePadding;
    }

    #region 测试

    /// <summary>
    /// Editor entry point that runs Awake and re-applies the serialized text.
    /// </summary>
    [ContextMenu("Test")]
    private void Test()
    {
        Awake();
        BJDebug.EnableDebug = true;
        Text = mText;
    }

    #endregion 测试

    #region 内部处理

    /// <summary>
    /// 解析字符串
    /// 分解 [ ]开头的字符串和普通字符串
    /// 比如 我没太sqw见过[00FF]一直有[xxyy][011]这种s[01ff]人
    /// 解析出来就是我没太sqw见过     [00FF]一直有     [xxyy]    [011]这种s[01ff]人
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    private List<string> Analysic(string content)
    {
        Regex regex = new Regex("(.*?)(\\[.*?\\])(.*)");
        Match match;
        List<string> matchList = new List<string>();
        // Empty or bracket-free input comes back as one element, and null input gives an empty
        // list.
        if (string.IsNullOrEmpty(content) || !regex.IsMatch(content))
        {
            // Empty or bracket-free input is returned as a single element; null gives an empty list.
            if (content != null)
            {
                matchList.Add(content);
            }
            return matchList;
        }
        else
        {
            match = regex.Match(content);
            for (int i = 1; i < match.Groups.Count; ++i)
            {
                string group = match.Groups[i].Value;
                if (string.IsNullOrEmpty(group))
                {
                    continue;
                }
                if (i == 3 && regex.IsMatch(group))
                {
                    matchList.AddRange(Analysic(group));
                }
                else
                {
                    matchList.Add(match.Groups[i].Value);
                }
            }
        }

        string txt = string.Empty;
        List<string> rstList = new List<string>();
        foreach (string str in matchList)
        {
            if (!IsEnableSpriteStr(str))
            {
                txt += str;
            }
            else
            {
                rstList.Add(txt);
                rstList.Add(str);
                txt = string.Empty;
            }
        }
        if (!string.IsNullOrEmpty(txt))
        {
            rstList.Add(txt);
        }
        return rstList;
    }

    /// <summary>
    /// True only for a string of the form "[name]" where name is a sprite in BaseSprite's atlas.
    /// Other bracketed text is treated as ordinary text.
    /// </summary>
    private bool IsEnableSpriteStr(string str)
    {
        if (str.StartsWith(StartStr) && str.EndsWith(EndStr))
        {
            string valName = str.Substring(1, (str.Length - 2));
            if (BaseSprite.atlas.GetSprite(valName) != null)
            {
                return true;
            }
        }
        return false;
    }

    private bool Check()
    {
        return mText.Contains("[") && mText.Contains("]");
    }

    #endregion 内部处理
}
