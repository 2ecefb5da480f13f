/*
 * Lays out a string mixing plain text and face tokens (a slash, one or more digits, then a pipe)
 * as a row of NGUI labels under mountObj, wrapping lines at MaxLineLength. Assigning text clears
 * the old labels and ParseSymbol splits the string into segments. Add then assigns each segment to
 * a line, splitting text that overflows, and ShowSymbol clones preLb or preFc for each segment and
 * positions it, then centres mountObj. Two measuring labels under staticObj are kept in static
 * fields, so every BJLabel shares the pair the latest Init created. The component also runs in
 * edit mode.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.Collections;

[ExecuteInEditMode]
public class BJLabel : MonoBehaviour
{
    /// <summary>
    /// Measuring label: a text segment's length is this label's width after the segment is assigned
    /// to it.
    /// </summary>
    public static UILabel TEMP_LB;
    /// <summary>
    /// Splitting label: with ClampContent and its width set to the room left on the line, its
    /// processedText is the prefix of a segment that fits.
    /// </summary>
    public static UILabel CLAMP_LB;
    public Color frontColor = Color.white;
    public int lbSize = 24;
    public int faceSize = 24;
    public string content;
    /// <summary>
    /// Maximum line width, compared against the running sum of segment lengths in Add; it is not a
    /// character count.
    /// </summary>
    public int MaxLineLength = 50;
    public int depth;
    public bool IsOutline;
    public Vector2 outlineDis;
    public Color outlineColor;
    public bool IsCenter = true;
    
    /// <summary>
    /// Makes Update recentre mountObj once and then clear the flag.
    /// </summary>
    public bool bReset = false;
    
    /// <summary>
    /// Holds the laid-out segment labels; Reset destroys every UILabel under it.
    /// </summary>
    public GameObject mountObj;
    /// <summary>
    /// Holds the two measuring labels.
    /// </summary>
    public GameObject staticObj;
    /// <summary>
    /// Templates for text segments (preLb) and face segments (preFc), cloned by ShowSymbol.
    /// </summary>
    public GameObject preLb;
    public GameObject preFc;

    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // Rebuilds everything from the inspector fields and asks Update for a fresh centring pass.
        BJUtility.PurgeChildren(mountObj);
        BJUtility.PurgeChildren(staticObj);
        Init();
        bReset = true;
    }

    void Awake()
    {
        if (!Application.isPlaying)
        {
            BJUtility.PurgeChildren(mountObj);
            BJUtility.PurgeChildren(staticObj);
        }
        else
        {
            BJUtility.PurgeChildren(mountObj, false);
            BJUtility.PurgeChildren(staticObj, false);
        }

		Init();
    }

    void Init()
    {
        // The templates stay inactive so they never render themselves; ShowSymbol switches them on
        // only while it clones them.
        preLb.SetActive(false);
        preFc.SetActive(false);

		// The templates are styled before AddTempLb and AddClampLb clone preLb, so the measuring
		// labels get the same font size and effect as the visible text.
		UILabel lb = preLb.GetComponent<UILabel>();
		UILabel faceLb = preFc.GetComponent<UILabel>();
		lb.fontSize = lbSize;
		lb.height = lbSize;
		lb.color = frontColor;
		lb.effectStyle = IsOutline ? UILabel.Effect.Outline : UILabel.Effect.None;
		lb.effectColor = outlineColor;
		lb.effectDistance = outlineDis;
		lb.depth = depth;
		
		faceLb.fontSize = faceSize;
		faceLb.height = faceSize;
		faceLb.depth = depth;
		
		//添加一个临时的标签用来计算颜文字的长宽
		AddTempLb();
		AddClampLb();

		// Content laid out here goes through the text setter, which resets the running line state
		// first.
		if(!string.IsNullOrEmpty(content))
		{
			text = content;
		}

		// Set after the text assignment because Reset, called by the setter, sets color_ to white
		// and alpha_ to 0.
		color_ = frontColor;
		alpha_ = frontColor.a;
	}
	
	private void AddTempLb()
	{
		// The clone of inactive preLb comes out inactive and is switched on explicitly.
		GameObject lbObj = NGUITools.AddChild(staticObj, preLb);
		TEMP_LB = lbObj.GetComponent<UILabel>();
		TEMP_LB.gameObject.SetActive(true);
	}

	private void AddClampLb()
	{
		GameObject lbObj = NGUITools.AddChild(staticObj, preLb);
		CLAMP_LB = lbObj.GetComponent<UILabel>();
		CLAMP_LB.gameObject.SetActive(true);
		CLAMP_LB.gameObject.name = "clampLB";
		CLAMP_LB.overflowMethod = UILabel.Overflow.ClampContent;
		// Set to the full line width here; Add narrows it to the room still free on the current
		// line before each split.
		CLAMP_LB.width = MaxLineLength;
	}

	private string text_;
	public string text
	{
		get{ return text_; }
		set
		{	
			// Order matters: Reset destroys the old labels and clears content and text_, so both
			// are assigned only after it.
			Reset();
			// Recreates a measuring label if it has been destroyed, because LabelType and Add use
			// both labels.
			if(TEMP_LB == null) { AddTempLb(); }
			if(CLAMP_LB == null) { AddClampLb(); }
			
			content = value;
			text_ = value;
			
			ParseSymbol(value);
			
			ShowSymbol(list_);
		}
	}

	private Color color_;
	/// <summary>
	/// Recolours only the labels already under mountObj. preLb keeps the colour that Init gave it,
	/// and frontColor is read again only at the next Init.
	/// </summary>
	public Color color
	{
		get{ return color_; }
		set
		{
			color_ = value;
			
			frontColor = color_;
			UILabel[] labels = mountObj.GetComponentsInChildren<UILabel>();
			foreach (UILabel lb in labels)
			{
				lb.color = color_;
			}
		}
	}

	private float alpha_;
	public float alpha
	{
		get{ return alpha_; }
		set
		{
			alpha_ = value;
			
			// Changes only the alpha of frontColor, and Init reads that on its next run; existing
			// labels are updated directly.
			frontColor.a = alpha_;
			UILabel[] labels = mountObj.GetComponentsInChildren<UILabel>();
			foreach (UILabel lb in labels)
			{
				lb.alpha = alpha_;
			}
		}
	}
	
	/// <summary>
	/// Running width on the current line, including the segment being added, which Add uses for the
	/// overflow test.
	/// </summary>
	int curLineLength_ = 0;
	/// <summary>
	/// Width taken by segments already placed on the current line, used to work out how much room
	/// is left for a split.
	/// </summary>
	int curUsedLineLength_ = 0;
	/// <summary>
	/// Index of the current line, stamped on each segment as its lineCount.
	/// </summary>
	int curLineCount_ = 0;
	/// <summary>
	/// Returns the layout state to empty before each new text.
	/// </summary>
	void Reset()
	{
		curLineLength_ = 0;
		curUsedLineLength_ = 0;
		curLineCount_ = 0;
		
		content = string.Empty;
		text_ = string.Empty;
		color_ = Color.white;
		alpha_ = 0;
		
		UILabel[] labels = mountObj.GetComponentsInChildren<UILabel>();
		foreach(UILabel lb in labels)
		{
			if(!Application.isPlaying)
			{
				// DestroyImmediate is used outside play mode because Unity does not allow Destroy
				// in edit mode.
				DestroyImmediate(lb.gameObject);;
			}
			else
			{
				Destroy(lb.gameObject);
			}
		}
		
		list_.Clear();
	}

	enum InfoType
	{
		Text,
		Face,
	}
	
	/// <summary>
	/// One laid-out piece: its string, its kind, its width in pixels (length) and the index of its
	/// line.
	/// </summary>
	class LabelType
	{
		public int cellLength;
		public InfoType type;
		public int length;
		public int lineCount;
		
		public string info_;
		/// <summary>
		/// Assigning info estimates length as the character count times cellLength for text (for
		/// example 5 characters at size 24 give 120), or as cellLength for a face. Add relies on
		/// this when it replaces a segment with the part that fits.
		/// </summary>
		public string info
		{
			get{ return info_; }
			set
			{
				info_ = value;
				if(type == InfoType.Text)
				{
					length = info_.Length * cellLength;
				}
				else
				{
					length = cellLength;
				}
			}
		}
		
		/// <summary>
		/// Fields are assigned in this order, so the info setter runs while type and cellLength
		/// still hold their defaults. Both branches below then overwrite length.
		/// </summary>
		public LabelType(string text, InfoType tp, int celllg)
		{
			info = text;
			type = tp;
			cellLength = celllg;

			//文字和符号以区分
			if(tp == InfoType.Text)
			{
				// ShowSymbol deactivates TEMP_LB after each layout, so in edit mode it is switched
				// back on before it measures.
				if(!Application.isPlaying)
				{
					TEMP_LB.gameObject.SetActive(true);
				}
				
				TEMP_LB.text = text;
				length = TEMP_LB.width;
			}
			else
			{
				length = cellLength;
			}
		}
	}

	List<LabelType> list_ = new List<LabelType>();
	/// <summary>
	/// Fills list_ through Add. For example, "ab/12|cd" becomes Text "ab", Face "/12|" and Text
	/// "cd". A null or empty value adds nothing.
	/// </summary>
	void ParseSymbol(string value)
	{
		if(string.IsNullOrEmpty(value)) { return; }
		
		int startIndex = 0;
		int endIndex = 0;
		
		string textInfo = string.Empty;
		string subInfo = value;

		//标签的规则
		string pattern = @"\/\d\d*\|";
		MatchCollection mites = Regex.Matches(value, pattern);
		if(mites.Count > 0)
		{
			foreach(Match mt in mites)
			{
				string subMt = mt.Value;
				// Searching the shrinking remainder rather than the original string finds each
				// match in turn, because the text before it and the match itself have already been
				// cut away.
				startIndex = subInfo.IndexOf(subMt);
				endIndex = startIndex + subMt.Length;
				
				//处理图文混合信息（颜文字除外）
				if(startIndex > -1)
				{
					textInfo = subInfo.Substring(0, startIndex);
					if(!string.IsNullOrEmpty(textInfo))
					{
						Add(new LabelType(textInfo, InfoType.Text, lbSize));
					}
					
					if(!string.IsNullOrEmpty(subMt))
					{
						Add(new LabelType(subMt, InfoType.Face, faceSize));
					}
					
					// Keeps only what follows the token, so the next match and the trailing text
					// are looked up past it.
					subInfo = subInfo.Substring(endIndex);
				}
			}
			
			//剩余的文字信息
			if(!string.IsNullOrEmpty(subInfo))
			{
				Add(new LabelType(subInfo, InfoType.Text, lbSize));
			}
		}
		else
		{
			// With no tokens the whole string becomes one text segment, which Add may still split
			// across lines.
			Add(new LabelType(subInfo, InfoType.Text, lbSize));
		}
	}
	
	int lineSize_ = 0;
	void ShowSymbol(List<LabelType> list)
	{
		lineSize_ = Mathf.Max(lbSize, faceSize);
		
		// Active templates yield active clones; both are switched off again once every segment is
		// placed.
		preLb.SetActive(true);
		preFc.SetActive(true);
		
		int lineLength = 0;
		int lineCount = 0;
		bool haveFace = false;
		foreach(LabelType lb in list)
		{
			if(lb.lineCount != lineCount) 
			{ 
				lineLength = 0; 
				lineCount = lb.lineCount;
			}
			
			switch(lb.type)
			{
			case InfoType.Text:
				GameObject txtObj = NGUITools.AddChild(mountObj, preLb);
				txtObj.GetComponent<UILabel>().text = lb.info;
				txtObj.GetComponent<UILabel>().width = lb.length;
				txtObj.transform.localPosition = new Vector3(lineLength, -lb.lineCount * lineSize_, 0);
				break;
			case InfoType.Face:
				haveFace = true;
				GameObject faceObj = NGUITools.AddChild(mountObj, preFc);
				faceObj.GetComponent<UILabel>().text = lb.info;
				faceObj.GetComponent<UILabel>().width = lb.length;
				faceObj.transform.localPosition = new Vector3(lineLength, -lb.lineCount * lineSize_, 0);
				break;
			}
			lineLength += lb.length;
		}
		
		preLb.SetActive(false);
		preFc.SetActive(false);
		
		// From here on, lineSize_ affects only the vertical offset used for centring. It falls
		// back to lbSize when no face was placed, but the positions above already used the larger
		// size.
		lineSize_ = haveFace ? lineSize_ : lbSize;
		
		if(TEMP_LB != null)
		{
			TEMP_LB.gameObject.SetActive(false);
		}
		
		if(CLAMP_LB != null)
		{
			CLAMP_LB.gameObject.SetActive(false);
		}
		
		if(IsCenter)
		{
			// Shifts mountObj left by half the width of the bounds and up by half their height,
			// less half a line. For example, width 200, height 64 and lineSize_ 32 give (-100,
			// 16). lineSize_/2 is integer division, so 25 gives 12.
			Bounds bds = NGUIMath.CalculateRelativeWidgetBounds(gameObject.transform, mountObj.transform, true, true);
			mountObj.transform.localPosition = new Vector3(-bds.size.x / 2, bds.size.y / 2 - lineSize_ / 2, 0);
		}
		
		// Repeats the centring on later frames, because the bounds may still be zero on this
		// frame.
		StartCoroutine(DelayCenterAgain());
	}
	
	IEnumerator DelayCenterAgain()
	{
		// Keeps going while mountObj's x is exactly 0 and text is not empty. Yielding a plain
		// value waits one frame.
		while(mountObj.transform.localPosition.x == 0 && !string.IsNullOrEmpty(text))
		{
			yield return 5;
			
			if(IsCenter)
			{
				Bounds bds = NGUIMath.CalculateRelativeWidgetBounds(gameObject.transform, mountObj.transform, true, true);
				mountObj.transform.localPosition = new Vector3(-bds.size.x / 2, bds.size.y / 2 - lineSize_ / 2, 0);
			}
		}
	}

	void Update()
	{
		// Recentres without checking IsCenter. This is the pass that Refresh asks for.
		if(bReset)
		{
			Bounds bds = NGUIMath.CalculateRelativeWidgetBounds(gameObject.transform, mountObj.transform, true, true);
			mountObj.transform.localPosition = new Vector3(-bds.size.x / 2, bds.size.y / 2 - lineSize_ / 2, 0);
			bReset = false;
		}
	}

	/// <summary>
	/// Assigns a line to a segment, splitting it on overflow. With MaxLineLength 50, a text segment
	/// 80 wide on an empty line overflows by 30. CLAMP_LB is set to width 50, and the prefix that
	/// fits (for example "ab", whose length is recomputed as 2×24=48) goes on the current line. The
	/// next line starts, and the rest is measured again and passed recursively to Add until each
	/// piece fits.
	/// </summary>
	void Add(LabelType lb)
	{
		curLineLength_ += lb.length;
		string info = lb.info;
		// The test includes the new segment's own length.
		int overflowLength = curLineLength_ - MaxLineLength;
		if (overflowLength > 0)
		{
			curLineLength_ = 0;
			if (lb.type == InfoType.Text)
			{
				CLAMP_LB.width = MaxLineLength - curUsedLineLength_;
				CLAMP_LB.text = info;
				string cutStr = CLAMP_LB.processedText;
				lb.info = cutStr;
				lb.lineCount = curLineCount_;
				list_.Add(lb);
				curLineCount_++;
				curUsedLineLength_ = 0;
				string newStr = info.Substring(cutStr.Length, info.Length - cutStr.Length);
				LabelType newLb = new LabelType(newStr, InfoType.Text, lbSize);;
				newLb.lineCount = curLineCount_;
				Add(newLb);
			}
			else
			{
				// A face is never split: it moves whole to a new line, and that line's running and
				// used widths become the face's length.
				curLineCount_++;
				lb.lineCount = curLineCount_;
				curLineLength_ += lb.length;
				curUsedLineLength_ = lb.length;
				list_.Add(lb);
			}
		}
		else
		{
			// Fits: the segment stays on the current line and its width counts as used.
			curUsedLineLength_ += lb.length;
			lb.lineCount = curLineCount_;
			list_.Add(lb);
		}
	}
}
