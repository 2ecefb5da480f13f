/*
 * Hosts a controller object, either created through RefEnv from a class name or bound directly,
 * and forwards method calls to it by name. On Init, which runs once, the inspector's BJNumPair
 * entries are indexed by name into numMap. Start and every Create path invoke Init, so the typed
 * getters return defaults until one of them has run. Start builds the controller from objName only
 * when none is bound yet, and OnDestroy forwards an "OnDestroy" call to it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 包含GameObject相关操作, 以及LSharp控制器绑定等操作
/// </summary>
public class BaseBehavior : MonoBehaviour
{
    public BJNumPair[] nums;

    bool isInit_ = false;   //是否已经初始化
    private Dictionary<string, BJNumPair> numMap = new Dictionary<string, BJNumPair>();

    public bool isRecordUI = true;
    public string objName;
    public object controllerInst_;


    public virtual void Init()
    {
        if (isInit_)
        {
            return;
        }

        if (nums != null)
        {
            foreach (BJNumPair num in nums)
            {
                // A later entry with the same name replaces an earlier one, and a null name makes
                // the dictionary indexer throw.
                numMap[num.name] = num;
            }
        }
        isInit_ = true;        
    }

    public void Start()
    {
        Init();

        // This is skipped when a Create call has already attached a controller, so the object is
        // not built twice.
        if(controllerInst_ == null && objName != null && !objName.Equals(string.Empty))
        {
            CreateByBaseBeh(this, objName);
        }
    }

    /// <summary>
    /// 通过类名创建控制器
    /// </summary>
    /// <param name="mountObj"></param>
    /// <param name="className"></param>
    /// <returns></returns>
    public static LSharpBehavior Create(GameObject mountObj,string className)
    {
        return CreateByUpdate(mountObj, className);
    }

    public static LSharpBehavior CreateByUpdate(GameObject mountObj, string className)
    {
        // Any BaseBehavior already on the object is reused, but the final cast in CreateByBaseBeh
        // needs it to be an LSharpBehavior or it throws InvalidCastException.
        BaseBehavior lSharpBeh = mountObj.GetComponent<BaseBehavior>();
        if (lSharpBeh == null)
        {
            lSharpBeh = mountObj.AddComponent<LSharpBehavior>();
        }

        return CreateByBaseBeh(lSharpBeh, className);
    }
    public static LSharpBehavior CreateByBaseBeh(BaseBehavior lSharpBeh,string className)
    {
        lSharpBeh.Init();

        if (lSharpBeh.controllerInst_ == null)
        {
            // The controller's constructor is looked up with a single LSharpBehavior parameter and
            // receives this component.
            lSharpBeh.controllerInst_ = RefEnv.Instance.Create(className, new System.Type[] { typeof(LSharpBehavior) }, new object[] { lSharpBeh });
        }

        return (LSharpBehavior)lSharpBeh;
    }
    /// <summary>
    /// 通过已知对象控制LSharp
    /// </summary>
    /// <param name="mountObj"></param>
    /// <param name="inst"></param>
    /// <returns></returns>
    public static LSharpBehavior Create(GameObject mountObj,object inst)
    {
        return CreateByInstAndUpdate(mountObj, inst);
    }

    public static LSharpBehavior CreateByInstAndUpdate(GameObject mountObj, object inst)
    {
        BaseBehavior lSharpBeh = mountObj.GetComponent<BaseBehavior>();
        if (lSharpBeh == null)
        {
            lSharpBeh = mountObj.AddComponent<LSharpBehavior>();
        }

        return CreateByBaseBehAndInst(lSharpBeh, inst);
    }
    public static LSharpBehavior CreateByBaseBehAndInst(BaseBehavior lSharpBeh,object inst)
    {
        lSharpBeh.Init();
        // Unlike CreateByBaseBeh, this replaces any controller that is already bound.
        lSharpBeh.Bind(inst);

        return (LSharpBehavior)lSharpBeh;
    }

    private void Bind(object inst)
    {
        controllerInst_ = inst;
    }

    /// <summary>
    /// 没有参数时的函数调用
    /// </summary>
    /// <param name="fn"></param>
    public void CallMethod(string fn, bool warning = true)
    {
        CallMethod(fn, null, null, warning);
    }

    /// <summary>
    /// 带参数时的调用方式
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="paramtype"></param>
    /// <param name="parameters"></param>
    public void CallMethod(string fn, System.Type[] paramtype, object[] parameters, bool warning = true)
    {
        if (controllerInst_ != null)
        {
            RefEnv.Instance.Call(controllerInst_, objName, fn, paramtype, parameters);
        }
        else
        {
            // With no controller, the call is dropped and only the object's name is logged.
            BJDebug.LogCR(this.gameObject.name + "controllerInst_ is null");
        }
    }

    public static T GetControllerObj<T>(GameObject go)
    {
        LSharpBehavior beh = go.GetComponent<LSharpBehavior>();
        // go must carry an LSharpBehavior. Because GetController goes through Start, a controller
        // named by objName is created on demand if Start has not run yet.
        return (T)beh.GetController();
    }

    public object GetController()
    {
        // Start can run again here: Init returns early after its first call, and creation happens
        // only while controllerInst_ is null.
        Start();       
        return controllerInst_;
    }


    public int GetInt(string key)
    {
        // Missing keys yield defaults: 0 here, defaultValue for floats, string.Empty for strings
        // and false for bools.
        if (!numMap.ContainsKey(key)) { return 0; }

        return numMap[key].GetInt();
    }

    public float GetFloat(string key, float defaultValue = 0.0f)
    {
        if (!numMap.ContainsKey(key)) { return defaultValue; }
        return numMap[key].GetFloat();
    }

    public string GetString(string key)
    {
        if (!numMap.ContainsKey(key)) { return string.Empty; }
        return numMap[key].GetString();
    }
    public bool GetBool(string key)
    {
        if (!numMap.ContainsKey(key)) { return false; }
        return numMap[key].GetBool();
    }
    #region Event
    public void OnDestroy()
    {
        CallMethod("OnDestroy", false);
    }
    #endregion
}
