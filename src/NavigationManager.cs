/** 
*   @file    NavigationManager.cs
*   @brief   New guide system  
*/
using UnityEngine;

/// <summary>
/// Runs a guide given as a JSON array of step strings shaped like objectPath(para);code, working
/// through them in order from Index. A step can wait on a GuidePause found on its target, which
/// Continue resumes. It can wait for a guide_network_event whose action equals its code, which
/// NetContinue handles. With code 0 it advances at once.
/// </summary>
public class NavigationManager : MonoBehaviour
{
    //Json以;号分开，格式：页面路径;编号
    //与遮罩通讯
    private int Code;

    //路径起点
    private int Index;

    //a;b 分割符
    private const char SEMICOLON = ';';
    //a(b) 左括号
    private const string BRACE_LEFT = "(";
    //a(b) 右括号
    private const string BRACE_RIGHT = ")";
    //Json路径数组
    private JsonValue mJsonPath;

    public bool IsTest = false;
    private string Para = string.Empty;

    private GuidePause mGuideBehavior;
    public static NavigationManager Instance
    {
        get
        {
            return instance_;
        }
    }

    private static NavigationManager instance_;

    public string Path = "[\"ArenaPanel/;21300\",\"ArenaPanel/02ArenaRank;21303\"]";

    public void Continue()
    {
        // Resumes only when the pause is done and was registered for the current step, so a pause
        // left from an earlier step cannot advance the guide.
        if (mGuideBehavior != null &&
            mGuideBehavior.IsDone &&
            mGuideBehavior.Index == Index)
        {
            mGuideBehavior = null;
            BJDebug.LogCR("【Continue】" + Index);
            NextStep();
        }
    }

    public void Awake()
    {
        instance_ = this;
        Init();
    }

    /// <summary>
    /// 需要其他模块配合编号
    /// </summary>
    public void Init()
    {
        EventNotificationCenter.GetInstance().AddListener<int>("guide_network_event", this.NetContinue);
    }

    public void NetContinue(int action)
    {
        // Code 0 means no network wait and is never matched; it is cleared before NextStep sets it
        // again from the next step.
        if (Code != 0 && Code == action)
        {
            Code = 0;
            BJDebug.LogCR("【NetContinue】" + Index);
            NextStep();
        }
    }

    public void OpenPage(string path)
    {
        if (path == string.Empty)
            path = Path;

        Index = 0;
        // Spaces and backslashes are stripped before parsing, so escaped quotes become plain JSON
        // quotes.
        string str = path.Replace(" ", string.Empty);
        str = str.Replace("\\", string.Empty);
        BJDebug.Log(str);
        var json = JsonUtility.ToObject(str);
        mJsonPath = json;
        Execute(Index);
    }

    /// <summary>
    /// Unlike the string overload this does not reset Index, so the new path starts at the current
    /// step number.
    /// </summary>
    public void OpenPage(JsonValue jsonPath)
    {
        mJsonPath = jsonPath;
        Execute(Index);
    }

    public void OpenNav(string opStr)
    {
        OpenPage("[\"" + opStr + "\"]");
    }

    /// <summary>
    /// 行数【从0开始】，从服务器移交控制权
    /// </summary>
    public void Execute(int index)
    {
        if (mJsonPath == null)
            return;

        if (index <= mJsonPath.GetLength() - 1)
        {
            var jsonItem = mJsonPath.Get(index);
            string name = jsonItem.GetString();
            Code = GetCode(name);
            Para = GetPara(name);
            string s = GetPath(name);
            BJDebug.LogCG("Para:" + Para);
            BJDebug.LogCG("s:" + s);

            var obj = FindObjBJUtility.Find(s, true);
            mGuideBehavior = obj.GetComponent<GuidePause>();
            if(mGuideBehavior == null)
            {
                BJDebug.LogCR("【TriggerEvent:page】");
                FindObjBJUtility.TriggerEvent(obj, Para);
                // With code 0 the step waits for nothing, so the next step runs inside this call;
                // otherwise NetContinue with that code resumes it.
                if (Code == 0)
                {
                    NextStep();
                }
            }else{
                mGuideBehavior.Index = Index;
            }
        }
        else
        {
            End();
        }
    }

    public void NextStep()
    {
        ++Index;
        BJDebug.LogCR("【NextStep】" + Index);
        Execute(Index);
    }

    public void End()
    {
        BJDebug.LogCR("【导航完成】" + Index);
        Code = 0;
        Index = 0;
        mJsonPath = null;
    }

    public int GetCode(string str)
    {
        // Uses the text after the last semicolon: "ArenaPanel/02ArenaRank;21303" gives 21303, no
        // semicolon gives 0, and non-numeric text makes int.Parse throw.
        string[] list = str.Split(SEMICOLON);
        if (list.Length > 1)
        {
            return int.Parse(list[list.Length - 1]);
        }
        return 0;
    }


    /// <summary>
    /// 从 XXX(para)格式中提取para
    /// </summary>
    public string GetPara(string str)
    {
        // "Panel/Btn(3);10" gives "3"; without a left brace the result is empty, and Substring
        // throws if the right brace is missing or comes first.
        var indexLeft = str.IndexOf(BRACE_LEFT);
        var indexRight = str.IndexOf(BRACE_RIGHT);
        if(indexLeft != -1)
        {
            return str = str.Substring(indexLeft + 1, indexRight - indexLeft - 1);
        }
        return string.Empty;
    }

    /// <summary>
    /// 从当前行字符串截取path
    /// </summary>
    public string GetPath(string str)
    {
        // The path ends at the left brace if present, else at the semicolon: "Panel/Btn(3);10"
        // gives "Panel/Btn" and "ArenaPanel/;21300" gives "ArenaPanel/".
        int index = str.IndexOf(BRACE_LEFT);//a(b)
        if(index == -1)
            index = str.IndexOf(SEMICOLON);

        if (index != -1)
        {
            return str = str.Substring(0,index);
        }
        return str;
    }
}
