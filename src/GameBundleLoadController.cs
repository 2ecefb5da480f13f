/*
 * Drives the resource sync step of login. When asset bundles are used and an update is needed, it
 * asks the server over a socket for a download address, then downloads the resource config and
 * each changed bundle before loading modules and common bundles. Otherwise it loads the local
 * config or the resources that are not in bundles. Download errors show a dialog and retry after
 * it is closed. Success moves login to LoginSelect, and a failed address request moves it to
 * ServerMaintain. Both outcomes destroy the object, and the coroutines poll the two flags to know
 * when to continue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameBundleLoadController : MonoBehaviour
{
    /// <summary>
    /// Set by DownloadAB when every upgrade is fetched; RequestSync spins on it before loading
    /// resources.
    /// </summary>
    private bool mIsDone = false;
    private UILabel mProgressTxt;
    private UISlider mProgress;
    /// <summary>
    /// Cleared before each dialog and set by InfoFinish, so download coroutines pause until the
    /// user closes the dialog.
    /// </summary>
    private bool mIsNotifDone = false;

    public static GameBundleLoadController Create()
    {
        GameObject obj = GameObject.Instantiate(Resources.Load("GameBundleLoadPanel")) as GameObject;
        GameBundleLoadController aoc = obj.GetComponent<GameBundleLoadController>(); 
        return aoc;
    }

    public void Start()
    {
        SysLoginManager.GetInstance().progressTxt.text = string.Empty;
        SysLoginManager.GetInstance().EnableProgress(true);
        RefEnv.Instance.LoadAllModule();
        StartCoroutine(RequestSync());
    }

    public IEnumerator RequestSync()
    {
        mIsDone = false;
        mProgressTxt = SysLoginManager.GetInstance().progressTxt;
        mProgress = SysLoginManager.GetInstance().progress;

        BJDebug.LogCR("RequestSync");
        if (PlatformMetaData.Instance.isUseAssetBundle)
        {
            if (PlatformMetaData.Instance.isNeedUpdateRes)
            {
                //下载configlist并对比
                RequestDownloadUrl();
                // If the address request fails, SyncBundleFail destroys this GameObject, which
                // stops its coroutines, so this loop never resumes.
                while (!mIsDone)
                {
                    yield return 0;
                }
                SysLoginManager.GetInstance().EnableProgress(false);
                yield return StartCoroutine(LoadRes());
            }
            else
            {
                SysLoginManager.GetInstance().EnableProgress(false);
                //这里要根据无需更新时去读取数据了
                BJDebug.LogCR("************load local res ");
                ioo.resourceManager.LoadLocalResConfig();
                BJDebug.LogCR("the ab version is " + ioo.resourceManager.LocalResConfig.versionConfig.version);
                yield return StartCoroutine(LoadRes());
                mIsDone = true;
            }
        }
        else
        {
            // Without asset bundles, modules always load, and common resources load separately
            // only when isResBinder is false.
            yield return StartCoroutine(RefEnv.Instance.LoadAllModule());
            if (!PlatformMetaData.Instance.isResBinder)
            {
                yield return StartCoroutine(AssetBundleLoad.Instance.LoadCommonResWithoutAB());
            }
            mIsDone = true;
        }
        
        // Reached on every branch once loading finishes; it switches the login state and destroys
        // this object.
        SyncBundleSuccess();
        yield return 0;
    }

    IEnumerator LoadRes()
    {
        yield return StartCoroutine(RefEnv.Instance.LoadAllModule());
        yield return StartCoroutine(AssetBundleLoad.Instance.LoadCommonBundle());
    }

    void RequestDownloadUrl()
    {
        SocketNetCommand commonLoad = new SocketNetCommand(this, 200, GetDownloadUrlSuccess, GetDownloadUrlFail);
        commonLoad.UnAddGID();
        SocketManager.GetInstance().SendToLoad(commonLoad);
    }

    /// <summary>
    /// The server reply's downloadUrl becomes the resource manager's source before the bundle
    /// download coroutine starts.
    /// </summary>
    void GetDownloadUrlSuccess(JsonValue jsonValue)
    {
        string url = jsonValue.Get("downloadUrl").GetString();
        
        //指明服务器地址
        ioo.resourceManager.SetDownloadUrl(url);
        StartCoroutine(DownloadAB());
    }

    void GetDownloadUrlFail(JsonValue jsonValue)
    {
        SyncBundleFail();
    }

    IEnumerator DownloadAB()
    {
        // Repeats the config download until it succeeds; each failure shows the localized error
        // for its code and waits for the dialog to close before retrying.
        do
        {
            ioo.resourceManager.ClearErrorCode();
        
            yield return StartCoroutine(ioo.resourceManager.DownloadResConfigBundle(mProgress));
            if (ioo.resourceManager.IsError())
            {
                //下载出错
                mIsNotifDone = false;
                SysLoginManager.GetInstance().HideLogoForDialog();
                BasicWidgetFactory.GetInstance().CreateInfoDlg(InfoFinish, LanguageManager.GetInstance().GetText(ioo.resourceManager.GetErrorCode().ToString()));
                while (!mIsNotifDone)
                {
                    yield return 1;
                }
            }
        }while(ioo.resourceManager.IsError());
        long needUpdateSize = 0;
        // Builds the list of bundles to fetch and its total size, which is read only for the
        // confirmation text.
        List<string> upgradeList = ioo.resourceManager.GetUpgradeListAndDeleteUnUsed(out needUpdateSize);

        if (upgradeList.Count != 0)
        {
            mIsNotifDone = false;
            SysLoginManager.GetInstance().HideLogoForDialog();
            // The size is divided by 1024 and rounded to two places, so 5632 shows as 5.5; the
            // download starts only after the user confirms.
            BasicWidgetFactory.GetInstance().CreateConfirmWithoutClose(InfoFinish, "有新的更新 - " + System.Math.Round((decimal)needUpdateSize / (decimal)1024, 2) + "M，\n点击“确定”开始更新。\n非WIFI环境请注意流量别超标哦~");
            while (!mIsNotifDone)
            {
                yield return 1;
            }
            SysLoginManager.GetInstance().EnableProgress(true);
        }
        // i counts from 1 so the progress text reads as 1 of N, 2 of N, and so on.
        int i = 0;
        foreach (var downloadName in upgradeList)
        {
            i++;
            
            BJDebug.LogCG("the name is " + downloadName);
            mProgressTxt.text = string.Format(LanguageManager.GetInstance().GetText(LanguageBasicKey.sync_bundle_progress.ToString()),  i, upgradeList.Count);
            yield return StartCoroutine(DownloadProcess(downloadName));
        }
        // Runs only after every listed bundle has been fetched.
        ioo.resourceManager.SyncResConfig();
        mIsDone = true;
    }

    /// <summary>
    /// Retries one bundle until the resource manager reports no error, with the same
    /// dialog-and-wait pattern as the config download.
    /// </summary>
    IEnumerator DownloadProcess(string downloadName)
    {
        do
        {
            ioo.resourceManager.ClearErrorCode();
            yield return StartCoroutine(ioo.resourceManager.DownloadBundle(downloadName, mProgress));
            if (ioo.resourceManager.IsError())
            {
                mIsNotifDone = false;
                SysLoginManager.GetInstance().HideLogoForDialog();
                BasicWidgetFactory.GetInstance().CreateInfoDlg(InfoFinish, LanguageManager.GetInstance().GetText(ioo.resourceManager.GetErrorCode().ToString()));
                while (!mIsNotifDone)
                {
                    yield return 1;
                }
            }
        } while (ioo.resourceManager.IsError());
    }

    /// <summary>
    /// Dialog callback that releases the waiting loop and restores the logo hidden before the
    /// dialog.
    /// </summary>
    void InfoFinish(GameObject go)
    {
        mIsNotifDone = true;
        SysLoginManager.GetInstance().RevertHideLogoForDialog();
    }

    public bool IsDone()
    {
        return mIsDone;
    }

    void SyncBundleSuccess()
    {
        SysLoginManager.GetInstance().EnableProgress(false);
        SysLoginManager.GetInstance().UpdateState(LoginState.LoginSelect);
        End();
    }

    void SyncBundleFail()
    {
        SysLoginManager.GetInstance().EnableProgress(false);
        SysLoginManager.GetInstance().UpdateState(LoginState.ServerMaintain);
        End();
    }

    public void End()
    {
        GameObject.Destroy(gameObject);
    }

}
