/*
 * Rebuilds a row of labels and sprites from localized text. Refresh looks up the string and splits
 * it on "[spt]". It clones preLabel or preIcon for each piece under container, then repositions
 * the table. Clones from the previous call are tracked in textList_ and destroyed at the start of
 * each refresh.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 按[spt]分隔的文字与图标混排
/// </summary>
public class LanguageIconTextPair : MonoBehaviour
{
    private class InnerText
    {
        public string text_;
        public bool isSprite_;
        public GameObject widgetObj_;

        public InnerText(string text, bool isSprite, GameObject widgetObj)
        {
            text_ = text;
            isSprite_ = isSprite;
            widgetObj_ = widgetObj;
        }
    }
    public UILabel preLabel;
    public UISprite preIcon;
    public UITable container;
    public bool isMakePerfect = true;

    public void Refresh(string format)
    {
        preLabel.gameObject.SetActive(false);
        preIcon.gameObject.SetActive(false);
        string text = LanguageManager.GetInstance().GetText(format);
        // StringSplitOptions.None keeps empty pieces, so positions alternate strictly, with even
        // indices as text and odd indices as sprite names. For example, "Cost [spt]gold[spt] each"
        // gives the label "Cost ", the sprite "gold" and the label " each".
        string[] texts = text.Split(new string[] { "[spt]" }, System.StringSplitOptions.None);
        bool curState = false;
        foreach (var item in textList_)
        {
            // DestroyImmediate removes the old widgets before Reposition runs; a deferred Destroy
            // would leave them in the table for this frame.
            DestroyImmediate(item.widgetObj_);
        }
        textList_.Clear();
        foreach (string item in texts)
        {
            Debug.Log(curState + " txt is " + item);
            InnerText inText = new InnerText(item, curState, curState ? CreateSprite(item) : CreateText(item));
            curState = !curState;
            textList_.Add(inText);
        }
        container.Reposition();
    }

    GameObject CreateSprite(string txt)
    {
        GameObject sprite = NGUITools.AddChild(container.gameObject, preIcon.gameObject);
        // The template was hidden at the start of Refresh and the clone copies that state, so each
        // clone must be activated.
        sprite.SetActive(true);
        UISprite sp = sprite.GetComponent<UISprite>();
        sp.spriteName = txt;
        if (isMakePerfect)
        {
            sp.MakePixelPerfect();
        }
        return sprite;
    }

    GameObject CreateText(string txt)
    {
        GameObject label = NGUITools.AddChild(container.gameObject, preLabel.gameObject);
        label.SetActive(true);
        UILabel lb = label.GetComponent<UILabel>();
        lb.text = txt;
        return label;
    }
    List<InnerText> textList_ = new List<InnerText>();
}
