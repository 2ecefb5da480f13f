// Stands in for NGUI's UISprite, UIAtlas, UISpriteData, UITexture and UI2DSprite: pictures that keep what is set on them.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int width;
    public int height;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    // An atlas that stands for another one passes lookups on to it.
    public UIAtlas replacement;

    public UISpriteData GetSprite(string name)
    {
        if (replacement != null) return replacement.GetSprite(name);
        return spriteList.Find(sd => sd.name == name);
    }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;

    public override void MakePixelPerfect()
    {
        UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
        SetNativeSize(sd != null ? sd.width : 0, sd != null ? sd.height : 0);
    }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

    public override void MakePixelPerfect()
    {
        SetNativeSize(mainTexture != null ? mainTexture.width : 0, mainTexture != null ? mainTexture.height : 0);
    }
}

public class UI2DSprite : UIBasicSprite
{
    // The frame to show next.
    public Sprite nextSprite;
}
