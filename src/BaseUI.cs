/*
 * Looks up controls registered by name through the BetterUI base's Get and returns their NGUI
 * components. It also offers helpers for sprites, visibility, panel refresh, screen coordinates,
 * child search and destruction. The named component getters all go through GetCtrl. A missing
 * control or component is logged and becomes a null return rather than an exception, so callers
 * must check results. Most methods that receive a missing object return without acting.
 */
using UnityEngine;

/// <summary>
/// 基础查找界面模块
/// </summary>
public class BaseUI : BetterUI
{

    #region 属性
    #endregion

    #region 函数
    #region Get and Set
    public GameObject GetCtrl(string name)
    {
        // A name with no registered entry casts to null. An entry that is not a GameObject makes
        // the cast throw. Unity's bool check on go also treats destroyed objects as missing.
        GameObject go = (GameObject)Get(name);
        if (!go)
        {
            BJDebug.LogWarning("GetCtrl Failed!! Name:" + name + ",transform.name:" + this.transform.name + ",m_lstData" + m_lstData.Count);
        }
        return go;
    }

    public void AddCtrl(GameObject obj)
    {
        Add(obj);
    }

    public UILabel GetLabel(string name)
    {
        GameObject go = GetCtrl(name);
        // GetCtrl has already logged a missing control, so this returns with no second warning.
        if (!go) { return null; }

        // A control that lacks the component still yields null, after a warning of its own.
        UILabel label = go.GetComponent<UILabel>();
        if (!label)
        {
            BJDebug.LogWarning("GetLabel Failed!! Name:" + name);
        }
        return label;
    }


    public BJLanguageTextPair GetTextPair(string name)
    {
        UILabel lb = GetLabel(name);
        if (lb == null)
        {
            return null;
        }
        // A new pair is built on each call, keyed by the label object's name.
        return new BJLanguageTextPair(lb);
    }


    public UITexture GetTexture(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UITexture texuture = go.GetComponent<UITexture>();
        if (!texuture)
        {
            BJDebug.LogWarning("GetTexture Failed!! Name:" + name);
        }
        return texuture;
    }

    public UIInput GetUIInput(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIInput input = go.GetComponent<UIInput>();
        if (!input)
        {
            BJDebug.LogWarning("UIInput Failed!! Name:" + name);
        }
        return input;
    }
    
    /// <summary>
    /// 获取窗口
    /// </summary>
    public UIWidget GetWidget(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIWidget widget = go.GetComponent<UIWidget>();
        if (!widget)
        {
            BJDebug.LogWarning("GetWidget Failed!! Name:" + name);
        }
        return widget;
    }

    public UISprite GetSprite(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UISprite sprite = go.GetComponent<UISprite>();
        if (!sprite)
        {
            BJDebug.LogWarning("GetSprite Failed!! Name:" + name);
        }
        return sprite;
    }

    /// <summary>
    /// 设置精灵
    /// </summary>
    /// <param name="sprite">精灵</param>
    /// <param name="atlasName">图集名</param>
    /// <param name="spriteName">精灵名</param>
    public UISprite SetSprite(UISprite sprite, string atlasName, string spriteName, int nWidth = 0, int nHeight = 0, int nDepth = -1)
    {
        if (!sprite) { return null; }
        // The sprite is activated before the atlas is resolved, so it shows even if the lookup or
        // assignment below fails.
        sprite.gameObject.SetActive(true);

        try
        {
            // The try block catches failures here, such as an entry under atlasName that is not a
            // UIAtlas, and logs them with the object, atlas and sprite names.
            UIAtlas atlas = GetAtlas(atlasName);
            // If the atlas and sprite name already match, the sprite is returned untouched and no
            // reassignment happens.
            if (sprite.atlas == atlas && sprite.spriteName == spriteName) { return sprite; }
            sprite.atlas = atlas;
            sprite.spriteName = spriteName;
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.Message + "objectname:" + sprite.gameObject.name + "atlas:" + atlasName + "spritename:" + spriteName);

        }
        // The sprite is returned even after an error, keeping whatever atlas and name it had
        // reached.
        return sprite;
    }

    public static UISprite SetSprite(UISprite sprite, UIAtlas atlas, string spriteName)
    {
        // This overload takes the atlas object directly, has no try block and no null check, so
        // sprite must be non-null.
        if (sprite.atlas == atlas && sprite.spriteName == spriteName) { return sprite; }
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }
    /// <summary>
    /// 获取按钮
    /// </summary>
    public UIButton GetBtn(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIButton button = go.GetComponent<UIButton>();
        if (!button)
        {
            BJDebug.LogWarning("GetBtn Failed!! Name:" + name);
        }
        return button;
    }
    /// <summary>
    /// 获取图集
    /// </summary>
    public UIAtlas GetAtlas(string atlas)
    {
        // A missing entry gives null, and an entry that is not a UIAtlas throws
        // InvalidCastException.
        return (UIAtlas)Get(atlas);
    }
    /// <summary>
    /// 获取网格布局
    /// </summary>
    public UIGrid GetGrid(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIGrid obj = go.GetComponent<UIGrid>();
        if (!obj)
        {
            BJDebug.LogWarning("GetGrid Failed!! Name:" + name);
        }
        return obj;
    }

    public UITable GetTabel(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UITable obj = go.GetComponent<UITable>();
        if (!obj)
        {
            BJDebug.LogWarning("GetTabel Failed!! Name:" + name);
        }
        return obj;
    }
    /// <summary>
    /// 控制显示隐藏
    /// </summary>
    public void Show(GameObject obj, bool state)
    {
        NGUITools.SetActive(obj, state);
    }

    public void ShowCtrl(string objname,bool state)
    {
        // Unlike Show, this resolves the control by name first and does nothing if it is not
        // registered.
        GameObject obj = GetCtrl(objname);
        if (!obj) { return; }
        NGUITools.SetActive(obj, state);
    }

    public void EnableBtn(string objname, bool bEnable)
    {
        UIButton button = GetBtn(objname);
        if (!button) { return; }
        button.isEnabled = bEnable;
    }

    public void SetLabel(GameObject obj, string text)
    {
        // Unlike the getters, a GameObject without a UILabel is logged as an error, and a null
        // object is ignored silently.
        if (!obj) { return; }

        UILabel label = obj.GetComponent<UILabel>();
        if (!label)
        {
            Debug.LogError("SetLabel Failed!! Name:" + obj.name);
            return;
        }
        label.text = text;
    }

    public UISlider GetSlider(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UISlider label = go.GetComponent<UISlider>();
        if (!label)
        {
            BJDebug.LogWarning("GetSlider Failed!! Name:" + name);
        }
        return label;
    }

    public UIToggle GetToggle(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIToggle label = go.GetComponent<UIToggle>();
        if (!label)
        {
            BJDebug.LogWarning("GetUIToggle Failed!! Name:" + name);
        }
        return label;
    }

    public UIScrollView GetScrollView(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIScrollView label = go.GetComponent<UIScrollView>();
        if (!label)
        {
            BJDebug.LogWarning("GetUIScrollView Failed!! Name:" + name);
        }
        return label;
    }

    /// <summary>
    /// This is the same lookup as GetToggle, differing only in the warning text.
    /// </summary>
    public UIToggle GetCheck(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIToggle label = go.GetComponent<UIToggle>();
        if (!label)
        {
            BJDebug.LogWarning("GetCheck Failed!! Name:" + name);
        }
        return label;
    }
    public UIPanel GetPanel(string name)
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        UIPanel label = go.GetComponent<UIPanel>();
        if (!label)
        {
            BJDebug.LogWarning("GetPanel Failed!! Name:" + name);
        }
        return label;
    }

    /// <summary>
    /// A generic form of the getters above for any component type T.
    /// </summary>
    public T GetChildComponent<T>(string name) where T : Component
    {
        GameObject go = GetCtrl(name);
        if (!go) { return null; }

        T ct = go.GetComponent<T>();
        if (!ct)
        {
            BJDebug.LogWarning(string.Format("Get{0} Failed!! Name: {1}", typeof(T), name));
        }
        return ct;
    }

    public void RefreshByName(string name)
    {
        // Null or empty names are ignored with no warning. Other names go through GetCtrl, and
        // Refresh ignores a null result.
        if (string.IsNullOrEmpty(name)) { return; }
        Refresh(GetCtrl(name));
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    /// <param name="obj">对象</param>
    public void Refresh(GameObject obj)
    {
        if (!obj) { return; }
        // GetComponentsInChildren includes obj itself but skips inactive children, so panels under
        // hidden objects are not refreshed.
        UIPanel[] com = obj.GetComponentsInChildren<UIPanel>();
        if (com == null || com.Length <= 0)
            return;
        for (int i = 0; i < com.Length; i++)
        {
            com[i].Refresh();
        }
    }


    /// <summary>
    /// 转换屏幕坐标
    /// </summary>
    /// <param name="obj">转换对象</param>
    public Vector3 WorldToScreenPoint(GameObject obj)
    {
        if (!obj) { return Vector3.zero; }
        // Projects obj's world position with whatever UICamera.currentCamera holds at call time,
        // giving screen pixel coordinates.
        return UICamera.currentCamera.WorldToScreenPoint(obj.transform.position);
    }

    public Camera GetCurUICamera()
    {
        return UICamera.currentCamera;
    }

    public float GetPixelSizeAdjustment(GameObject obj)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(obj);
        // A return of 0 means no UIRoot ancestor was found, so callers that divide by the result
        // must check for it.
        if (!root) { return 0; }
        return root.pixelSizeAdjustment;
    }
    #endregion

    #region 其它
    /// <summary>
    /// 销毁组件
    /// </summary>
    public void Destroy(Component obj)
    {
        // GameObject.Destroy is deferred until the end of the current frame, so obj can still be
        // used for the rest of that frame.
        GameObject.Destroy(obj);
    }

    /// <summary>
    /// 销毁游戏对象
    /// </summary>
    /// <param name="obj">游戏对象</param>
    public void DestroyGameObject(GameObject obj)
    {
        GameObject.Destroy(obj);
    }

    public void DestroyGameObjectByTime(GameObject obj, float t)
    {
        // t is the delay in seconds before the object is destroyed.
        GameObject.Destroy(obj, t);
    }

    /// <summary>
    /// 立刻销毁游戏对象
    /// </summary>
    /// <param name="obj"></param>
    public void DestroyImmediate(GameObject obj)
    {
        // Unlike DestroyGameObject, this destroys the object at once, within the same frame.
        GameObject.DestroyImmediate(obj);
    }

    public static Transform FindChild(GameObject ObjParent, string strChildName)
    {
        // First tries a direct child by name or by slash-separated path.
        Transform objChild = ObjParent.transform.FindChild(strChildName);
        if (objChild != null)
            return objChild;

        // As a fallback, searches every descendant, inactive ones and ObjParent itself included,
        // and returns the first name match. For example, a grandchild named "Icon" is found here
        // when no direct child has that name.
        Transform[] objsTransform = ObjParent.GetComponentsInChildren<Transform>(true);
        foreach (Transform item in objsTransform)
            if (item.gameObject.name == strChildName)
                return item;
        return null;
    }
    //通过父对象查找子对象下面的Lable文件
    public UILabel FindChildLabel(GameObject ObjParent, string strChildName)
    {
        // A missing child is logged as an error and gives null. A child without a UILabel gives
        // null after a warning.
        Transform objChild = FindChild(ObjParent, strChildName);
        if (objChild == null)
        {
            Debug.LogError("SetLabel Failed!! Name:" + strChildName);
            return null;
        }
        UILabel label = objChild.GetComponent<UILabel>();
        if (!label)
        {
            BJDebug.LogWarning("GetLabel Failed!! Name:" + strChildName);
        }
        return label;
    }
    //通过父对象查找子对象下面的UISlider
    public UISlider FindChildSlider(GameObject ObjParent, string strChildName)
    {
        Transform objChild = FindChild(ObjParent, strChildName);
        if (objChild == null)
        {
            Debug.LogError("UISlider Failed!! Name:" + strChildName);
            return null;
        }
        UISlider UISlider1 = objChild.gameObject.GetComponent<UISlider>();
        if (!UISlider1)
        {
            BJDebug.LogWarning("UISlider Failed!! Name:" + strChildName);
        }
        return UISlider1;
    }
    //通过父对象查找子对象下面的UISprite
    public UISprite FindChildSprite(GameObject ObjParent, string strChildName)
    {
        Transform objChild = FindChild(ObjParent, strChildName);
        if (objChild == null)
        {
            Debug.LogError("SetLabel Failed!! Name:" + strChildName);
            return null;
        }
        UISprite label = objChild.gameObject.GetComponent<UISprite>();
        if (!label)
        {
            BJDebug.LogWarning("GetUISprite Failed!! Name:" + strChildName);
        }
        return label;
    }

    /// <summary>
    /// 通过名字查找游戏对象
    /// </summary>
    /// <param name="name">游戏对象名字</param>
    public GameObject Find(string name)
    {
        // GameObject.Find searches the whole scene, not just this UI's registered controls, and
        // finds only active objects.
        return GameObject.Find(name);
    }

    #endregion

    #endregion
}
