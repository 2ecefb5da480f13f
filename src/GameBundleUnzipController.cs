/*
 * Tracks an unpack step for bundle data. Create instantiates the prefab and marks the step done.
 * LoadDataZip deletes the local data root when ZipConfig reports an update and saves the config.
 * UnpackFiles extracts a byte archive on a background thread through Loom and hands completion
 * back to the main thread. Update shows progress from either the unpacker's reported index and
 * count or a time-indexed table of slider values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class GameBundleUnzipController : MonoBehaviour {
    private bool mIsDone;
    private bool mIsPackDone;
    private FileZipUnZip mFzuz;
	/// <summary>
	/// Progress values indexed by whole seconds since mStartTime, used while unpacking has not
	/// reported counts.
	/// </summary>
	public float[] sliderZipValue;

    private UILabel mProgressTxt;
    private UISlider mProgress;
    private float mStartTime;

    /// <summary>
    /// Written from the unpacker's callback on the background thread and read each frame by Update.
    /// </summary>
    private int mIndex;
    private int mCount;

    /// <summary>
    /// True only while the background unpack job runs, and it switches Update to count-based
    /// progress.
    /// </summary>
    private bool mIsStart;

    public static GameBundleUnzipController Create()
    {
	    GameObject obj = GameObject.Instantiate(Resources.Load("GameBundleUnzipPanel")) as GameObject;
		GameBundleUnzipController aoc = obj.GetComponent<GameBundleUnzipController>(); 
	    aoc.Init();
	    return aoc;
    }

    public void Init()
    {
        mIsDone = true;
    }

    IEnumerator LoadDataZip()
    {
        // Exceptions are only logged; mIsDone is then left unchanged.
        try
        {
            if(ZipConfig.IsUpdate())
            {
                string rootPath = ResourceManager.LocalDataRootPath();
                Debug.Log("try to delete " + rootPath);
                var d1 = new DirectoryInfo(rootPath);
                if(d1.Exists)
                {
                    Debug.Log("delete " + rootPath);
                    d1.Delete(true);
                }
                ZipConfig.SaveSysCfg();
                mIsDone = true;
                mProgress.value = 1;
            }
            else
            {
                mIsDone = true;
            }
            
        }catch(Exception e)
        {
            BJDebug.LogCG(e.Message);
        }
        yield return 1;
    }

    void UnpackFiles(byte[] bytes)
    {
        string writablePath = string.Empty;
        mIsPackDone = false;

        writablePath = ResourceManager.LocalDataRootPath();

        string fn = writablePath;
        if (File.Exists(fn))
        {
            File.Delete(fn);
        }
        // The work below runs off the main thread, so UI values are changed only through
        // QueueOnMainThread.
        Loom.RunAsync(() =>
        {
            mIsStart = true;
            BJDebug.LogCR("UnpackFiles " + mIsStart);
            if (bytes != null)
            {
                BJDebug.LogCR("UnpackFiles bytes != null");
                mFzuz = new FileZipUnZip();
                mFzuz.UnpackFiles(bytes, writablePath + "/AssetBundles/" + BJUtility.GetPlatformFolder(), delegate(int index, int count)
                {
                    mIndex = index;
                    mCount = count;
                });
                BJDebug.LogCR("UnpackFiles bytes fzuz end");
                BJDebug.LogCR("Delete");
                // Queued to the main thread so the progress bar is touched there.
                Loom.QueueOnMainThread(() =>
                {
                    mIsPackDone = true;
                    mProgress.value = 1;
                });
                Debug.Log("load streaming ok!");
            }
            BJDebug.LogCR("break");
            mIsStart = false;
        });
    }

    /// <summary>
    /// Logs every file name in the platform's precached bundle folder.
    /// </summary>
    void DisplayFileName()
    {
        BJDebug.LogCR("// ----------------------TEST------------------------");
        string writablePath = ResourceManager.LocalDataRootPath();
        writablePath = writablePath + "/AssetBundles/" + BJUtility.GetPlatformFolder()  + "precached/";
        BJDebug.LogCR("Start to Display On Directory : " + writablePath);
        List<string> result = new List<string>();
        DirectoryInfo dinfo = new DirectoryInfo(writablePath);
        FileInfo[] Files = dinfo.GetFiles();
        foreach (FileInfo file in Files)
        {
            BJDebug.LogCR("// ----------------------TEST: " + file.Name);
        }
        BJDebug.LogCR("// ----------------------TEST------------------------");
    }

    public bool IsDone()
    {
        return mIsDone;
    }
    
    void Update()
    {
        if (mIsStart)
        {
            mProgressTxt.text = LanguageManager.GetInstance().GetText(LanguageBasicKey.unzip_ab_intro.ToString());
            // Fraction of files unpacked, so index 3 of 12 gives 0.25.
            mProgress.value = (float)mIndex / (float)mCount;
        } else if (!mIsDone && null != mFzuz)
        {
            mProgressTxt.text = LanguageManager.GetInstance().GetText(LanguageBasicKey.unzip_ab_intro.ToString());
            //根据比例计算进度条，输出数字
            int index = (int)(Time.time - mStartTime);
            if (index >= sliderZipValue.Length)
            {
                index = sliderZipValue.Length - 1;
            }
            mProgress.value = sliderZipValue[index];
        }
    }
}
