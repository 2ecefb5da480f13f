/*
 * Uploads a local file to an FTP path with FtpWebRequest through asynchronous callbacks, then
 * reports the outcome on Unity's main thread. UploadFile starts the request. EndGetStreamCallBack
 * copies the file into the request stream and asks for the response, and EndGetResponseCallBack
 * queues either the caller's success callback or an upload-failure tip. Update drains that queue
 * each frame, because the callbacks run on worker threads. The callback and the file path are held
 * in fields, so each UploadFile call sets the values that the pending callbacks read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.IO;
using System.Net;

namespace Base
{
    public class PicUpload : MonoBehaviour
    {
        public static PicUpload Instance { get; private set; }
        private string POSTURL;

        SystemDelegate.VoidDelegate OnUploadSuess;

        private string headerTemplate = "Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n";

        private string PARAMNAME = "file";
        private string CONTENTTYPE = "image/jpeg";

        private string account = "<ftp-user>";
        private string passwd = "<ftp-password>";

        private Queue<string> fileQueue = new Queue<string>();

        /// <summary>
        /// Filled from FTP callback threads and drained in Update; every access takes a lock on the
        /// queue itself.
        /// </summary>
        private readonly Queue<Action> mainThreadActions = new Queue<Action>();

        void Awake()
        {
            Instance = this;
        }

        void Update()
        {
            // Each action is dequeued under the lock but run outside it, so worker threads are not
            // held up while it runs. The loop ends once the queue is empty.
            while (true)
            {
                Action action;
                lock (mainThreadActions)
                {
                    if (mainThreadActions.Count == 0)
                    {
                        break;
                    }
                    action = mainThreadActions.Dequeue();
                }
                action();
            }
        }

        public void UploadFile(String filename, String ftpPath, SystemDelegate.VoidDelegate OnSuessFun = null)
        {
            OnUploadSuess = OnSuessFun;

            FtpWebRequest reqFtp = (FtpWebRequest)FtpWebRequest.Create(ftpPath);
            reqFtp.Credentials = new NetworkCredential(account, passwd);
            reqFtp.KeepAlive = false;
            reqFtp.Method = WebRequestMethods.Ftp.UploadFile;
            reqFtp.UseBinary = true;
            reqFtp.UsePassive = true;
            // Read later by EndGetStreamCallBack on a worker thread.
            fileName = filename;

            reqFtp.BeginGetRequestStream(new AsyncCallback(EndGetStreamCallBack), reqFtp);
        }

        String fileName = String.Empty;

        private void EndGetStreamCallBack(IAsyncResult ar)
        {
            FtpWebRequest reqFtp = (FtpWebRequest)ar.AsyncState;
            Stream stream = reqFtp.EndGetRequestStream(ar);

            FileStream fs = File.Open(fileName, FileMode.Open);
            // The file is copied in chunks of up to 2048 bytes until Read returns 0.
            byte[] buffer = new byte[2048];
            while (true)
            {
                int len = fs.Read(buffer, 0, buffer.Length);
                if (len == 0)
                {
                    break;
                }
                stream.Write(buffer, 0, len);
            }
            stream.Close();
            fs.Close();

            // The response is requested only after the whole file has been written and the request
            // stream closed.
            reqFtp.BeginGetResponse(new AsyncCallback(EndGetResponseCallBack), reqFtp);
        }

        private void EndGetResponseCallBack(IAsyncResult ar)
        {
            FtpWebRequest reqFtp = (FtpWebRequest)ar.AsyncState;
            // EndGetResponse throws on an FTP error status; that is reported as a failure.
            bool success;
            try
            {
                FtpWebResponse response = (FtpWebResponse)reqFtp.EndGetResponse(ar);
                success = true;
            }
            catch (WebException)
            {
                success = false;
            }
            // Copied to a local variable so that the queued lambda keeps the callback current at
            // the moment this upload finished.
            SystemDelegate.VoidDelegate callback = OnUploadSuess;
            lock (mainThreadActions)
            {
                if (success)
                {
                    if (callback != null)
                    {
                        mainThreadActions.Enqueue(() => callback());
                    }
                }
                else
                {
                    // On failure a localized tip is shown, and the success callback is not run.
                    mainThreadActions.Enqueue(() => WeakTipController.Create(LanguageTool.GetText("upload_fail")));
                }
            }
        }
    }
}
