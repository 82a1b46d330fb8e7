/*
 * Runs a Unity startup updater as a per-frame state machine. It reads an address config, then
 * compares the version in the app package with the version persisted on disk, and re-extracts
 * package resources after a fresh install. Next it fetches the server version and either downloads
 * a full APK or a delta zip, which four worker threads extract before the game is launched.
 * Background threads write shared fields such as serverResVersion, downloadProgress, downloadEnd,
 * loadProgress and writeEvent, and Update polls them to advance state. Each state's setup runs
 * once per entry, guarded by its flag in executed, so any code that re-enters a state must clear
 * that flag first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

/// <summary>
/// Expects a UIPanel on the same object and child objects found by slash paths such as "progress",
/// "tipframe" and "linkframe".
/// </summary>
public class ResUpdate : MonoBehaviour
{
    /// <summary>
    /// Each value is also an index into executed, so the eight values must stay in step with that
    /// array's length.
    /// </summary>
    private enum StartState
    {
        Init = 0,
        CoverInstall = 1,
        CompareVer = 2,
        PreDownload = 3,
        DownloadRes = 4,
        DownloadDone = 5,
        UnZipFile = 6,
        StartGame = 7
    }

    /// <summary>
    /// Changed by Update, by the DestroyBackground and DownLoadRes coroutines, by CompareVersion
    /// and by the button callbacks.
    /// </summary>
    private StartState state = StartState.Init;

    /// <summary>
    /// Set once a delta zip built from the local version has failed and the origin-based zip has
    /// been tried instead, so a second failure shows the failure label and is not retried.
    /// </summary>
    private bool isOrigin = false;//是否原始版本
    private static RemoteCertificateValidationCallback dk = null;
    /// <summary>
    /// One flag per StartState. True means that state's setup branch has already run since the
    /// state was last entered.
    /// </summary>
    private bool[] executed = new bool[8] {false,false,false,false,false,false,false,false };

    public static string IosFlag = "0";                                  //ios提审版本标记--1.0.1改为1
    public static string IosVersion = "1.0.6";                           //ios提审版本号--1.0改为1.0.1
    private const string APP_ID = "APP_STORE_ID";

    private const int bytebuff = 2048;              //下载用的数据缓冲大小
    private const int ReadWriteTimeOut = 2 * 1000;  //下载流读取超时时间
    private const int TimeOutWait = 5 * 1000;       //下载超时等待时间
    private const int MaxTryTime = 12;              //下载最大尝试次数
    public static readonly string versionFileName = "version.txt";
    private StringBuilder sb = new StringBuilder();
    private string localResVersion;         //本地版本资源文件
    private string streamResVersion;        //stream版本资源文件
    private string serverResVersion;        //服务器版本资源文件
    private string originResVersion;        //原始版本文件

    /// <summary>
    /// GetAddrs appends the platform folder plus either the channel label or "default", then
    /// "/ipconfig.txt".
    /// </summary>
    public string ServerAddrUrl = "http://resupdate.example:81/";
    /// <summary>
    /// These three are filled by GetAddrs. Update will not leave CoverInstall until all three are
    /// non-empty.
    /// </summary>
    private string ServerResURL = string.Empty;
    private string ServerVerURL = string.Empty;
    private string ServerOperURL = string.Empty;

    private UIButton mButton_Update;             //继续更新按钮
    private UIButton mButton_Cancel;             //取消更新按钮
    private UIProgressBar mProgressBar;          //下载进度条

    private Transform tipFrame;//选择更新提示框
    private Transform linkFrame;//网络连接异常提示框

    private UIPanel panel;//updateui控件

    /// <summary>
    /// Size in megabytes, formatted with one decimal place. Update parses it back with float.Parse
    /// each frame to build the progress text and the byte counts.
    /// </summary>
    private string updateResSize;//下载文件大小
    private float progressValue = 0f;
    /// <summary>
    /// The previous frame's downloadProgress, used to work out the download speed.
    /// </summary>
    private float lastProgress = 0f;

    private resupdateConfig rsConf = new resupdateConfig();
    /// <summary>
    /// Caches labels by child path so repeated GetLabel calls skip the transform search.
    /// </summary>
    private Dictionary<string, UILabel> dicLabels = new Dictionary<string, UILabel>();

    /// <summary>
    /// Takes the form "local-server.zip", "origin-server.zip" or "server.apk", and is relative to
    /// baselogic.writePath and the server folders.
    /// </summary>
    private string resName;//更新包名
    /// <summary>
    /// True for extraction from the installed package and for APK downloads. It decides whether
    /// DownloadDone installs the package and whether a finished extraction writes done.txt and goes
    /// back to CompareVer.
    /// </summary>
    private bool isApkRes;//是否是apk更新

    private string platform = "android/";
    /// <summary>
    /// -1 means not yet decided, 0 means a network failure (set by GetHttpFile), 1 means the
    /// versions are equal, 2 means the first segment differs (full APK) and 3 means the server's
    /// third segment is higher (delta zip).
    /// </summary>
    private int compareResult = -1;
    /// <summary>
    /// Guards the shared entryIndex cursor that the worker threads read and advance.
    /// </summary>
    private object lockObj = new object();

    void Start()
    {
        // Replaces the process-wide certificate check. HTTPS requests made through
        // ServicePointManager are accepted only when the chain reports no SSL policy errors.
        ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
        {
            return errors == SslPolicyErrors.None;
        };

        // InitUI hides the panel with alpha 0. DestroyBackground shows it again later.
        InitUI();
    }

    void Update()
    {
        // GetAddrs blocks the main thread, for up to TimeOutWait per request. After the two-second
        // countdown, DestroyBackground moves the state to CoverInstall.
        if (state == StartState.Init && !executed[(int)StartState.Init])
        {
            GetAddrs();
            StartCoroutine(DestroyBackground(2f));
            GetLabel("progress/label").text = rsConf.strInit;
            executed[(int)StartState.Init] = true;
        }
        else if (!string.IsNullOrEmpty(ServerResURL) && !string.IsNullOrEmpty(ServerVerURL) && !string.IsNullOrEmpty(ServerOperURL) && state == StartState.CoverInstall)
        {
            // On the first frame the persisted version is read synchronously and the bundled
            // version starts loading in a coroutine. Later frames wait for streamResVersion, which
            // stays null if the load failed.
            if (!executed[(int)StartState.CoverInstall])
            {
                GetLocalVersion();
                StartCoroutine(GetStreamVersion());
                executed[(int)StartState.CoverInstall] = true;
            }
            else if (!string.IsNullOrEmpty(streamResVersion))
            {
                // Returns true when the bundled version is newer. In that case it deletes done.txt
                // and overwrites the persisted version.
                bool isCover = CoverInstall();
                state = StartState.CompareVer;
                executed[(int)StartState.CompareVer] = false;
                // Extraction from the package is needed when done.txt is missing (never extracted)
                // or when a newer package was just installed. Otherwise the CompareVer assignment
                // above stands.
                if (!File.Exists(Application.persistentDataPath + "/done.txt") || isCover)
                {
                    // A writePath that starts with "no" means there is not enough storage. The
                    // text after its first three characters is shown as the size in the exit box.
                    if(baselogic.writePath.StartsWith("no"))
                    {
                        CreateExitUI(baselogic.writePath.Substring(3));
                    }
                    else
                    {
                        isApkRes = true;
                        ParameterizedThreadStart tMethod = new ParameterizedThreadStart(UnZipFile);
                        Thread unzipThread = new Thread(tMethod);
                        // ParameterizedThreadStart takes a single object, so the source and
                        // destination are joined with '|', and UnZipFile splits them again.
                        unzipThread.Start(Application.dataPath + "|" + baselogic.writePath);
                    }
                    // This overrides the CompareVer assignment above. Once extraction finishes,
                    // the UnZipFile branch sends the machine back to CompareVer.
                    state = StartState.UnZipFile;
                    executed[(int)StartState.UnZipFile] = false;
                }
            }
        }
        else if (state == StartState.CompareVer)
        {
            if (!executed[(int)StartState.CompareVer])
            {
                compareResult = -1;//start clear: a channel address fetch that failed before the default one loaded set these
                serverResVersion = null;
                // GetServerVersion runs on its own thread because GetHttpFile blocks. This branch
                // polls serverResVersion on each later frame.
                Thread getServerVersionThread = new Thread(new ThreadStart(GetServerVersion));
                getServerVersionThread.Start();
                GetLabel("progress/label").text = rsConf.strGetVer;
                GetLabel("version2/number2").text = localResVersion;
                GetLabel("version2").gameObject.SetActive(true);
                GetLabel("version2/static2").gameObject.SetActive(false);
                GetLabel("version2/size").gameObject.SetActive(false);
                mProgressBar.value = 0;
                executed[(int)StartState.CompareVer] = true;
            }

            // A failed request also makes this non-empty, because GetHttpFile sets it to "-" and
            // compareResult to 0. That sends the flow to the link frame below.
            if (!string.IsNullOrEmpty(serverResVersion))
            {
                GetLabel("version2/number1").text = serverResVersion;
                CompareVersion();
                if (compareResult == 0)
                {
                    mProgressBar.value = 0f;
                    // The retry button calls GetVer, which clears the CompareVer flag so the
                    // version fetch runs again.
                    ShowApacheLinkFrame("GetVer");
                }
                else if (compareResult == 1)
                {
                    state = StartState.StartGame;
                }
                else if (compareResult > 1)
                {
                    // PreDownload only changes the label. The tip-frame buttons wired in
                    // CompareVersion move on to DownloadRes through UpdateRes or DownloadAPK.
                    state = StartState.PreDownload;
                    executed[(int)StartState.PreDownload] = false;
                }
            }
        }
        else if (state == StartState.PreDownload && !executed[(int)StartState.PreDownload])
        {
            executed[(int)StartState.PreDownload] = true;
            mProgressBar.value = 0f;
            GetLabel("progress/label").text = rsConf.strReadyUpdate;
        }
        else if (state == StartState.DownloadRes)
        {
            if (!executed[(int)StartState.DownloadRes])
            {
                isApkRes = resName.EndsWith(".apk");
                // The coroutine starts the download thread and sets DownloadDone or a failure
                // label once downloadEnd is true.
                StartCoroutine(DownLoadRes(resName));
                executed[(int)StartState.DownloadRes] = true;
            }
            else
            {
                sb.Length = 0;
                // For example, updateResSize "12.5" and downloadProgress 0.4 give "5.0MB/12.5MB".
                sb.AppendFormat("{0}MB/{1}MB", (float.Parse(updateResSize) * downloadProgress).ToString("0.0"), updateResSize);
                GetLabel("version2/size").text = sb.ToString();
                mProgressBar.value = downloadProgress;

                // Turns megabytes back into bytes, so speed comes out in KB per second. For
                // example, 12.5 MB is 13107200 bytes, and a 0.01 progress gain in a 0.5 s frame
                // gives 131072 / 1024 / 0.5 = 256.
                long updateResSrc = (long)(float.Parse(updateResSize) * 1024 * 1024);
                long currentResSrc = (long)(updateResSrc * downloadProgress);
                float currentSpeed = (downloadProgress - lastProgress) * updateResSrc / 1024 / Time.deltaTime;
                baselogic.downloadCDNRes(resName, serverResVersion, updateResSrc, currentResSrc, currentSpeed);
                lastProgress = downloadProgress;
            }

        }
        else if (state == StartState.DownloadDone && !executed[(int)StartState.DownloadDone])
        {
            executed[(int)StartState.DownloadDone] = true;
            if (isApkRes)
            {
                // The APK goes to the system installer. The state stays at DownloadDone with its
                // flag set, so Update does nothing more after this.
                InstallAPK(baselogic.writePath + "/" + resName);
                GetLabel("progress/label").text = rsConf.strInstallApk;
            }
            else
            {
                ParameterizedThreadStart tMethod = new ParameterizedThreadStart(UnZipFile);
                Thread t = new Thread(tMethod);
                entryQueue = null;//the last unzip's set events must not count: wait for the new thread's own
                t.Start(baselogic.writePath + "/" + resName + "|" + baselogic.writePath);
                state = StartState.UnZipFile;
                executed[(int)StartState.UnZipFile] = false;
            }
        }
        else if (state == StartState.UnZipFile)
        {
            if (!executed[(int)StartState.UnZipFile])
            {
                GetLabel("version2/size").gameObject.SetActive(false);
                GetLabel("version2/static2").gameObject.SetActive(false);
                GetLabel("progress/label").text = isApkRes ? rsConf.strExplain : rsConf.strUnZip;
                executed[(int)StartState.UnZipFile] = true;
            }
            if (entryQueue == null)//the unzip thread has not made its lists and events yet
                return;

            // Slots 0 to 3 count files written by each worker. Slot 4 counts entries scanned by
            // UnZipFile.
            int progressCall = 0;
            for (int i = 0; i < 4; i++)
            {
                progressCall += loadProgress[i];
            }

            // Scanning is weighted 30% and writing 70%, and Max avoids dividing by zero. For
            // example, 200 entries scanned out of 200 and 50 written out of 100 queued gives 0.3 +
            // 0.35 = 0.65.
            mProgressBar.value = loadProgress[4] / Mathf.Max(1f, zpCount) * 0.3f + (float)progressCall / Mathf.Max(1, entryQueue.Count) * 0.7f;//解压进度

            bool writeEnd = true;

            // WaitOne(0) checks without blocking. Every worker sets its own event when it runs out
            // of work, and UnZipFile sets all four if an IOException happens before the workers
            // start.
            for (int i = 0; i < 4; i++)
            {
                if (!writeEvent[i].WaitOne(0))
                {
                    writeEnd = false;
                }
            }
            if (writeEnd)
            {
                // The archive is closed only after all four workers are done, because they all
                // read entry streams from it.
                if (zpFile != null)
                {
                    zpFile.Close();
                }
                // Only the label changes, so the state stays UnZipFile and this check repeats
                // every frame.
                if (unzipFail)
                {
                    GetLabel("progress/label").text = rsConf.strUnZipFail;
                }
                else if (isApkRes)
                {
                    mProgressBar.value = 1f;
                    // done.txt marks package extraction as finished, so the next launch skips it
                    // unless CoverInstall deletes it.
                    FileStream fs = new FileStream(Application.persistentDataPath + "/done.txt", FileMode.Create);
                    fs.Close();
                    fs.Dispose();
                    state = StartState.CompareVer;
                    executed[(int)StartState.CompareVer] = false;
                }
                else
                {
                    mProgressBar.value = 1;
                    // After a delta is applied, the persisted version becomes the server version
                    // and the downloaded zip is removed.
                    UpdateLocalVersionFile(serverResVersion);
                    if (!string.IsNullOrEmpty(resName) && File.Exists(baselogic.writePath + "/" + resName))
                    {
                        File.Delete(baselogic.writePath + "/" + resName);
                    }
                    executed[(int)StartState.StartGame] = false;
                    state = StartState.StartGame;
                }
            }
        }
        else if (state == StartState.StartGame && !executed[(int)StartState.StartGame])
        {
            StartGame();
            executed[(int)StartState.StartGame] = true;
        }
    }

    /// <summary>
    /// Counts the delay down by frame time, then removes the object named "background", shows the
    /// panel and starts the version flow by entering CoverInstall.
    /// </summary>
    private IEnumerator DestroyBackground(float time)
    {
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        GameObject back = GameObject.Find("background");
        if (back != null)
        {
            GameObject.DestroyObject(back);
        }
        panel.alpha = 1;
        state = StartState.CoverInstall;
        yield return null;
    }

    #region 服务地址
    //获取地址
    private void GetAddrs()
    {
        // Tries the channel-specific config first, then the default one. If both fail, the link
        // frame is shown and its retry calls GetAddress. A failed GET also leaves compareResult 0
        // and serverResVersion "-", which the CompareVer setup clears.
        string res = GetHttpFile(ServerAddrUrl + platform + baselogic.getChannelLabel() + "/ipconfig.txt");
        if (string.IsNullOrEmpty(res))
        {
            res = GetHttpFile(ServerAddrUrl + platform + "default/ipconfig.txt");
            if (string.IsNullOrEmpty(res))
            {
                ShowApacheLinkFrame("GetAddress");
                return;
            }
        }
        // Lines must be separated by CRLF, each holding key=value. Keys match case-insensitively
        // by substring, and a later matching line overwrites an earlier one.
        string[] lines = res.Trim().Split(new string[] { "\r\n" }, StringSplitOptions.None);
        foreach (string line in lines)
        {
            if (string.IsNullOrEmpty(line))
                continue;
            // Only the text between the first and second '=' is kept as the value.
            string[] keyValue = line.Split('=');
            if (keyValue.Length > 1)
            {
                keyValue[0] = keyValue[0].ToLower();
                if (keyValue[0].Contains("serverresurl"))
                {
                    ServerResURL = keyValue[1].Trim();
                }
                else if (keyValue[0].Contains("serververurl"))
                {
                    ServerVerURL = keyValue[1].Trim();
                }
                else if (keyValue[0].Contains("serveroperurl"))
                {
                    ServerOperURL = keyValue[1].Trim();
                    // The operation URL is also published to baselogic.operUrl.
                    baselogic.operUrl = ServerOperURL;
                }
            }
        }
    }
    #endregion

    #region 版本控制

    //读取本地配置版本
    private IEnumerator GetStreamVersion()
    {
        WWW stream_versionFile = new WWW("jar:file:///" + baselogic.getStreamingAssetsDataPath(versionFileName));
        yield return stream_versionFile;
        if (stream_versionFile.error != null)
        {
            print("localVersionFileError:" + stream_versionFile.error);
        }
        else
        {
            streamResVersion = GetVersionString(stream_versionFile.text);
        }
    }

    //读取本地版本
    private void GetLocalVersion()//get local version 
    {
        // If the file is missing, localResVersion stays null, and CoverInstall later treats it as
        // "0.0.0".
        string versionPath = Application.persistentDataPath + "/" + versionFileName;

        if (File.Exists(versionPath))
        {
            FileStream file = File.OpenRead(versionPath);
            byte[] bytes = new byte[file.Length];
            // The whole file is read with a single Read call sized to its length.
            file.Read(bytes, 0, (int)file.Length);
            localResVersion = GetVersionString(Encoding.UTF8.GetString(bytes));
            file.Close();
            file.Dispose();
        }
    }

    //获取服务器版本
    private void GetServerVersion()
    {
        // Runs on a worker thread. The body is expected to hold "origin|server" after any leading
        // non-digit text, so "v1.0.3|1.0.7" gives origin "1.0.3" and server "1.0.7". An empty body
        // splits into one element, which is only logged.
        string[] versionStr = GetVersionString(GetHttpFile(ServerVerURL + versionFileName)).Split('|');
        if (versionStr.Length > 1)
        {
            originResVersion = versionStr[0];
            serverResVersion = versionStr[1];
        }
        else
        {
            Debug.Log("版本格式有误");
        }
    }

    //比较版本
    public void CompareVersion()
    {
        // Returns early after a network failure, because Update then shows the link frame.
        if (compareResult == 0 || serverResVersion=="-")
            return;

        // An exact string match means nothing to download.
        if (localResVersion.CompareTo(serverResVersion) == 0)
        {
            compareResult = 1;
            return;
        }

        // Both versions need at least three dot-separated segments. The first is compared as a
        // string, the second and third as floats. For example, "1.0.3" against "2.0.0" gives 2
        // (APK), "1.0.3" against "1.0.5" gives 3 (zip) and "1.0.7" against "1.0.5" starts the
        // game.
        string[] local = localResVersion.Split('.');
        string[] remote = serverResVersion.Split('.');
        if (local[0].CompareTo(remote[0]) != 0)//大数字不一样
        {
            compareResult = 2;
            // Sends a HEAD request for the channel-specific APK to show its size before the player
            // chooses.
            updateResSize = GetHttpLength(ServerResURL + platform + baselogic.getChannelLabel() + "/" + serverResVersion + ".apk").ToString("0.0");
            GetLabel("tipframe/update_info/update_number").text = updateResSize + "MB";
            if (mButton_Update != null)
            {
                mButton_Update.onClick.Add(new EventDelegate(this, "DownloadAPK"));
            }
            if (mButton_Cancel != null)
            {
                mButton_Cancel.onClick.Add(new EventDelegate(this, "Exit"));
            }

            tipFrame.gameObject.SetActive(true);
        }
        //第三段版本号较小
        else if (float.Parse(local[2]) < float.Parse(remote[2]))
        {
            compareResult = 3;

            if (mButton_Update != null)
            {
                mButton_Update.onClick.Add(new EventDelegate(this, "UpdateRes"));
            }
            if (mButton_Cancel != null)
            {
                mButton_Cancel.onClick.Add(new EventDelegate(this, "Exit"));
            }

            // Looks up the delta zip size, falling back to the origin-based zip when the first
            // lookup returns 0.
            SetSizeLabel();
            tipFrame.gameObject.SetActive(true);
        }
        //第二段版本号不一样
        else if (float.Parse(local[1]) != float.Parse(remote[1]))
        {
            GetLabel("progress/label").text = rsConf.strVerify;
        }
        //版本相同
        else
        {
            state = StartState.StartGame;
        }
    }

    //判断是否更换版本
    private bool CoverInstall()
    {
        // A missing persisted version becomes "0.0.0", so a bundled version whose first or third
        // segment is above 0 triggers extraction.
        if (string.IsNullOrEmpty(localResVersion))
        {
            localResVersion = "0.0.0";
        }
        string[] streamVersion = streamResVersion.Split('.');
        string[] localVersion = localResVersion.Split('.');
        // Only the first and third segments are compared as integers, and the second is ignored.
        // For example, bundled "1.0.4" against persisted "1.0.3" returns true.
        if (int.Parse(streamVersion[0]) > int.Parse(localVersion[0]) || int.Parse(streamVersion[2]) > int.Parse(localVersion[2]))//更换版本了
        {
            // Deleting the marker makes Update extract the package again.
            if (File.Exists(Application.persistentDataPath + "/done.txt"))//重置成未解压过状态
            {
                File.Delete(Application.persistentDataPath + "/done.txt");
            }
            // The persisted and in-memory local version become the bundled version.
            UpdateLocalVersionFile(streamResVersion);
            return true;
        }
        else
        {
            return false;
        }

    }
    #endregion

    #region 下载

    /// <summary>
    /// APK URLs include the channel label, and zip URLs do not. The file is fetched by DownLoadFile
    /// on a worker thread while this coroutine polls downloadEnd each frame.
    /// </summary>
    public IEnumerator DownLoadRes(string file)
    {
        // Resets the shared flags before the worker starts, so an earlier result cannot end this
        // wait.
        downloadEnd = false;
        downloadError = null;
        string resURL = string.Empty;
        if (file.EndsWith(".apk"))
        {
            resURL = ServerResURL + platform + baselogic.getChannelLabel() + "/" + file;
        }
        else
        {
            resURL = ServerResURL + platform + file;
        }
        print(resURL);
        print(baselogic.writePath);
        ParameterizedThreadStart tMethod = new ParameterizedThreadStart(DownLoadFile);
        Thread downloadThread = new Thread(tMethod);
        // The third element, 0, tells DownLoadFile to ask the server for the full length first.
        downloadThread.Start(new object[] { resURL, baselogic.writePath + "/" + file, 0 });
        while (!downloadEnd)
        {
            yield return null;
        }

        // The first failed zip download falls back once to "origin-server.zip" in a new coroutine.
        // Changing resName also changes the name Update passes to baselogic.downloadCDNRes.
        if(!file.EndsWith(".apk") && downloadError!=null)
        {
            if(!isOrigin)
            {
                isOrigin = true;
                resName = originResVersion + "-" + serverResVersion + ".zip";
                StartCoroutine(DownLoadRes(resName));
            }
            else
            {
                GetLabel("progress/label").text = rsConf.strDownloadFail;
            }

        }
        else if (string.IsNullOrEmpty(downloadError))
        {
            state = StartState.DownloadDone;
        }
        else
        {
            print(downloadError);
            GetLabel("progress/label").text = rsConf.strDownloadFail;
        }
    }

    //更新本地版本文件
    public void UpdateLocalVersionFile(string version)
    {
        // FileMode.Create truncates the file, and the version is written without any prefix.
        // GetLocalVersion reads it back through GetVersionString.
        string versionPath = Application.persistentDataPath + "/" + versionFileName;
        FileStream file = new FileStream(versionPath, FileMode.Create);
        try
        {
            byte[] updateVersion = Encoding.UTF8.GetBytes(version);
            file.Write(updateVersion, 0, updateVersion.Length);
        }
        catch (IOException e)
        {
            UnityEngine.Debug.Log("写配置文件有错误:" + e);
        }
        finally
        {
            if (file != null)
            {
                file.Close();
                file.Dispose();
            }
        }
        // The in-memory version and its label are updated even if writing the file failed.
        localResVersion = version;
        GetLabel("version2/number2").text = localResVersion;
    }
    #endregion

    #region 开始游戏
    /// <summary>
    /// Resets the UI, publishes localResVersion to baselogic and starts baselogic.onLaunchClient as
    /// a coroutine on baselogic.mUIRoot with this progress bar.
    /// </summary>
    public void StartGame()
    {
        mProgressBar.value = 0f;
        GetLabel("progress/label").text = rsConf.strLoading;//正在启动游戏
        GetLabel("version2").gameObject.SetActive(true);
        GetLabel("version2/static2").gameObject.SetActive(false);
        GetLabel("version2/size").gameObject.SetActive(false);
        tipFrame.gameObject.SetActive(false);
        baselogic.localResVersion = localResVersion;
        baselogic.mUIRoot.StartCoroutine(baselogic.onLaunchClient(mProgressBar));
    }
    //安装APK
    public bool InstallAPK(string path)
    {
        // Builds an Android ACTION_VIEW intent for the file's Uri with the package-archive MIME
        // type and the new-task flag, then starts it from Unity's current activity. Any exception
        // is logged and returns false, and the caller ignores the result.
        try
        {
            AndroidJavaClass intentCls = new AndroidJavaClass("android.content.Intent");
            string ACTION_VIEW = intentCls.GetStatic<string>("ACTION_VIEW");
            int FLAG_ACTIVITY_NEW_TASK = intentCls.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
            AndroidJavaObject intentObj = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);

            AndroidJavaObject fileObj = new AndroidJavaObject("java.io.File", path);

            AndroidJavaClass uriCls = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriCls.CallStatic<AndroidJavaObject>("fromFile", fileObj);

            intentObj.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");
            intentObj.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);

            AndroidJavaClass playerCls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject object_Activity = playerCls.GetStatic<AndroidJavaObject>("currentActivity");

            object_Activity.Call("startActivity", intentObj);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError("Error:" + e.Message + " -- " + e.StackTrace);
            return false;
        }
    }
    #endregion

    #region UI控制
    /// <summary>
    /// Looks up child controls by name. The link frame's retry button gets GetVer here, and
    /// ShowApacheLinkFrame adds more handlers to it later.
    /// </summary>
    private void InitUI()
    {
        panel = this.GetComponent<UIPanel>();
        panel.alpha = 0f;
        Transform t = transform.FindChild("progress");
        if (t != null)
        {
            mProgressBar = t.GetComponent<UIProgressBar>();
        }
        linkFrame = transform.FindChild("linkframe");
        if (linkFrame != null)
        {
            t = linkFrame.FindChild("interlinkage");
            if (t != null)
            {
                UIButton apacheLinkBtn = t.GetComponent<UIButton>();
                apacheLinkBtn.onClick.Add(new EventDelegate(this, "GetVer"));
            }
            t = linkFrame.FindChild("quit");
            if (t != null)
            {
                UIButton apacheLinkBtn = t.GetComponent<UIButton>();
                apacheLinkBtn.onClick.Add(new EventDelegate(this, "Exit"));
            }
        }
        tipFrame = transform.FindChild("tipframe");
        if (tipFrame == null)
        {
            print("未找到更新信息提示框");
        }
        else
        {
            t = tipFrame.FindChild("mButton_Update");
            if (t != null)
            {
                mButton_Update = t.GetComponent<UIButton>();
            }
            t = tipFrame.FindChild("mButton_Cancel");
            if (t != null)
            {
                mButton_Cancel = t.GetComponent<UIButton>();
            }
        }

        // Fills the label cache early and logs any path that has no UILabel.
        string[] labelPath = new string[]{"progress/label","version2/number1","version2/number2","version2","version2/size","tipframe/update_info/update_number"};
        for(int i = 0;i < labelPath.Length;i++)
        {
            if(GetLabel(labelPath[i])==null)
            {
                Debug.Log(labelPath[i]+"未找到");
            }
        }

        // Both frames stay hidden until CompareVersion or ShowApacheLinkFrame activates them.
        GetLabel("version2").gameObject.SetActive(false);
        tipFrame.gameObject.SetActive(false);
        linkFrame.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only successful lookups are cached, so a missing path is searched again on each call and
    /// returns null.
    /// </summary>
    public UILabel GetLabel(string path)
    {
        UILabel label = null;
        if (dicLabels.TryGetValue(path, out label))
        {
            return label;
        }
        Transform t = transform.FindChild(path);
        if (t == null)
        {
            return null;
        }
        label = t.GetComponent<UILabel>();
        if (label == null)
        {
            return null;
        }
        dicLabels.Add(path, label);
        return label;
    }

    private void SetSizeLabel()
    {
        // For example, local "1.0.3" and server "1.0.5" give ServerResURL +
        // "android/1.0.3-1.0.5.zip". A size of 0, from a non-OK reply or an exception, retries
        // with the origin version in place of the local one.
        StringBuilder sb = new StringBuilder(50);
        sb.AppendFormat("{0}{1}{2}{3}{4}{5}", ServerResURL, platform, localResVersion, "-", serverResVersion, ".zip");
        updateResSize = GetHttpLength(sb.ToString()).ToString("0.0");
        if (float.Parse(updateResSize) == 0)
        {
            sb.Length = 0;
            sb.AppendFormat("{0}{1}{2}{3}{4}{5}", ServerResURL, platform, originResVersion, "-", serverResVersion, ".zip");
            updateResSize = GetHttpLength(sb.ToString()).ToString("0.0");
        }
        GetLabel("tipframe/update_info/update_number").text = updateResSize + "MB";
    }

    private void CreateExitUI(string size)
    {
        // Loads the message box layout, hides its yes/no group, fills strNotEnough with the size
        // and makes the single button exit.
        GameObject obj = baselogic.loadLayout("messagebox", "resupdateframe", "exitbox");
        Transform tempT = obj.transform;
        Transform textControl = tempT.FindChild("Panel/msgyesno");
        Transform btnText = tempT.FindChild("Panel/msgyes/messageyes");
        Transform messageContent = tempT.FindChild("Panel/messagecontent");

        textControl.gameObject.SetActive(false);

        messageContent.GetComponent<UILabel>().text = string.Format(rsConf.strNotEnough, size);
        UIButton urlbtn = btnText.GetComponent<UIButton>();
        urlbtn.onClick.Add(new EventDelegate(this, "Exit"));
    }

    //显示阿帕奇提示框
    private void ShowApacheLinkFrame(string methodName)
    {
        // Adds methodName as an extra click handler alongside those already on the retry button,
        // then shows the frame.
        Transform t = linkFrame.FindChild("interlinkage");
        if (t != null)
        {
            UIButton apacheLinkBtn = t.GetComponent<UIButton>();
            apacheLinkBtn.onClick.Add(new EventDelegate(this, methodName));
        }
        linkFrame.gameObject.SetActive(true);
        // Resetting to -1 lets CompareVersion decide again after the retry fetches a fresh server
        // version.
        compareResult = -1;
    }

    //进入app store
    public void GoAppStore()
    {
        // Formats APP_ID into the store page URL and opens it with the platform handler.
        string url = string.Format(@"itms-apps://itunes.apple.com/kr/app/id{0}", APP_ID);
        Application.OpenURL(url);
        print("已转入AppStore");
    }

    //进入android store
    public void GoAndroidStore()
    {
        string url = string.Format("http://www.baidu.com");
        Application.OpenURL(url);
        print("已转入AndroidStore");
    }

    public void Exit()
    {
        baselogic.mUIRoot.Exit();
    }
    #endregion

    #region 对外接口
    /// <summary>
    /// Wired to the update button when compareResult is 3. It downloads the delta named after the
    /// current local version.
    /// </summary>
    public void UpdateRes()//更新资源
    {
        tipFrame.gameObject.SetActive(false);
        GetLabel("version2").gameObject.SetActive(true);
        GetLabel("version2/static2").gameObject.SetActive(true);
        GetLabel("version2/size").gameObject.SetActive(true);
        GetLabel("progress/label").text = rsConf.strUpdate;//正在更新
        resName = localResVersion + "-" + serverResVersion + ".zip";
        state = StartState.DownloadRes;
        executed[(int)StartState.DownloadRes] = false;
    }
    public void GetVer()//重新获取服务器版本
    {
        linkFrame.gameObject.SetActive(false);

        state = StartState.CompareVer;
        executed[(int)StartState.CompareVer] = false;
    }
    /// <summary>
    /// Re-runs the address fetch on the main thread and returns to CoverInstall. Only the
    /// CompareVer flag is cleared, so if the CoverInstall flag is already set, that branch goes
    /// straight to waiting on streamResVersion.
    /// </summary>
    public void GetAddress()//重新获取地址
    {
        linkFrame.gameObject.SetActive(false);
        GetAddrs();

        state = StartState.CoverInstall;
        executed[(int)StartState.CompareVer] = false;
    }
    /// <summary>
    /// Wired to the update button when compareResult is 2. It downloads the full package named
    /// after the server version.
    /// </summary>
    public void DownloadAPK()//下载安装包
    {
        tipFrame.gameObject.SetActive(false);
        GetLabel("version2").gameObject.SetActive(true);
        GetLabel("version2/static2").gameObject.SetActive(true);
        GetLabel("version2/size").gameObject.SetActive(true);
        GetLabel("progress/label").text = rsConf.strDownloadApk;//正在下载更新
        mProgressBar.gameObject.SetActive(true);
        resName = serverResVersion + ".apk";
        state = StartState.DownloadRes;
        executed[(int)StartState.DownloadRes] = false;
    }
    #endregion

    #region 解压相关
    /// <summary>
    /// Pairs a zip entry with its destination path on disk.
    /// </summary>
    class entryData
    {
        public string path;
        public ZipEntry entry;
        public entryData(string path, ZipEntry entry)
        {
            this.path = path;
            this.entry = entry;
        }
    }

    /// <summary>
    /// Each worker writes only its own slot, and UnZipFile writes only slot 4.
    /// </summary>
    private int[] loadProgress;

    /// <summary>
    /// Each worker sets its own event when it runs out of entries to claim.
    /// </summary>
    public ManualResetEvent[] writeEvent;//4个线程分配文件个数

    /// <summary>
    /// Filled by UnZipFile before the workers start and only read after that. Update treats null as
    /// extraction not yet started.
    /// </summary>
    private List<entryData> entryQueue;

    private ZipFile zpFile;
    private float zpCount = 0f;
    private bool unzipFail = false;//set by the unzip thread when it fails
    /// <summary>
    /// Runs on its own thread with "source|destination" as its argument. The counters and events
    /// are created before entryQueue is assigned, so when Update sees a non-null queue, they
    /// already exist.
    /// </summary>
    public void UnZipFile(object arg)
    {
        string[] unzipPath = ((string)arg).Split('|');
        string zipFilePath = unzipPath[0];
        string outPath = unzipPath[1];

        zpCount = 0f;
        loadProgress = new int[5];
        writeEvent = new ManualResetEvent[4] { new ManualResetEvent(false), new ManualResetEvent(false), new ManualResetEvent(false), new ManualResetEvent(false) };
        entryQueue = new List<entryData>();
        // For an .apk source, only entries whose names contain "assetbundles" or "StreamingAssets"
        // are queued.
        bool isApk = zipFilePath.EndsWith(".apk");
        if (!Directory.Exists(outPath))
        {
            Directory.CreateDirectory(outPath);
        }

        zpFile = new ZipFile(File.OpenRead(zipFilePath));


        //获取文件总数量
        zpCount = zpFile.Count;
        string entryPath = string.Empty;
        string needReplaceStr = "assets/";
        try
        {
            foreach (ZipEntry entry in zpFile)
            {
                loadProgress[4]++;

                // Every "assets/" in the combined path is removed, so an entry
                // "assets/assetbundles/ui.ab" lands at outPath + "/assetbundles/ui.ab".
                entryPath = (outPath + "/" + entry.Name).Replace(needReplaceStr, string.Empty);
                if (isApk)
                {
                    string fileName = entry.Name;
                    if (!fileName.Contains("assetbundles") && !fileName.Contains("StreamingAssets"))
                        continue;
                }
                if (entry.IsDirectory)
                {
                }
                else
                {
                    // Entries whose resolved path falls outside outPath, for example names with
                    // "../", are logged and skipped.
                    if (!IsInsideFolder(entryPath, outPath))
                    {
                        UnityEngine.Debug.Log("解压路径无效:" + entry.Name);
                        continue;
                    }
                    string path = Path.GetDirectoryName(entryPath);
                    if (!Directory.Exists(path))
                    {
                        // Folders are created here, on one thread, so the workers only open files.
                        Directory.CreateDirectory(path);
                    }
                    entryQueue.Add(new entryData(entryPath, entry));
                }
            }
            // Resets the shared claim cursor before any worker reads it.
            entryIndex = 0;
            // The batch size is a quarter of the queue plus one. With 10 entries each claim takes
            // 3, so the claims are 0-2, 3-5, 6-8 and then just 9. An empty queue lets all four
            // workers exit at once.
            int read = entryQueue.Count / 4 + 1;
            for (int i = 0; i < 4; i++)
            {
                ParameterizedThreadStart tMethod = new ParameterizedThreadStart(WriteFileThread);
                Thread unzipThread = new Thread(tMethod);
                unzipThread.Start(new int[] { read, i });
            }
        }
        catch (IOException e)
        {
            UnityEngine.Debug.Log("解压错误" + e);
            unzipFail = true;
            for (int i = 0; i < 4; i++)
            {
                writeEvent[i].Set();
            }
        }
        finally
        {

        }
    }

    /// <summary>
    /// Both paths are made absolute, and the root gets exactly one trailing separator, so a sibling
    /// such as "out2" does not count as inside "out". The comparison is ordinal.
    /// </summary>
    private static bool IsInsideFolder(string path, string folder)
    {
        string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
    }

    private static int entryIndex = 0;
    /// <summary>
    /// Claims batches of entries under lockObj, copies each entry's stream into its file through a
    /// 2048-byte buffer and counts progress in its own slot. It signals its event when no entries
    /// are left.
    /// </summary>
    public void WriteFileThread(object arg)
    {
        int[] threadArgs = (int[])arg;
        int read = threadArgs[0];
        int threadIndex = threadArgs[1];
        ZipEntry entry;
        int selectEntryIndex = 0;
        int selectRead = 0;
        byte[] b = new byte[bytebuff];
        while (true)
        {
            lock (lockObj)
            {
                if (entryIndex >= entryQueue.Count)
                {
                    break;
                }
                selectEntryIndex = entryIndex;
                // The last claim is shortened to whatever entries remain.
                selectRead = Mathf.Min(entryQueue.Count - selectEntryIndex, read);
                entryIndex += selectRead;
            }
            while (selectRead > 0)
            {
                entry = entryQueue[selectEntryIndex].entry;
                Stream stream = zpFile.GetInputStream(entry);
                FileStream fs = File.Open(entryQueue[selectEntryIndex].path, FileMode.Create, FileAccess.Write);

                int byteUnit = 0;
                while (true)
                {
                    int readNum = stream.Read(b, 0, bytebuff);
                    if (readNum == 0)
                        break;
                    fs.Write(b, 0, readNum);
                    byteUnit += readNum;
                }
                fs.Flush();
                fs.Close();
                stream.Close();

                selectEntryIndex++;
                selectRead--;
                loadProgress[threadIndex]++;
            }
        }
        writeEvent[threadIndex].Set();
    }
    #endregion

    #region 工具

    //获取包的大小
    private float GetHttpLength(string url)
    {
        // Sends a HEAD request and converts Content-Length to megabytes, so 13107200 bytes gives
        // 12.5. A non-OK status or a WebException gives 0.
        float length = 0;
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
            request.Method = "HEAD";
            request.Timeout = TimeOutWait;
            request.KeepAlive = false;
            request.Proxy = null;
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                length = response.ContentLength;
            }
            response.Close();
            return length / 1024 / 1024;
        }
        catch (WebException e)
        {
            UnityEngine.Debug.Log(e);
            return 0;
        }
    }

    //获取http文件
    private string GetHttpFile(string url)
    {
        // Blocking GET that returns the body, or an empty string for a non-OK status. An exception
        // also sets compareResult to 0 and serverResVersion to "-", which is how CompareVer learns
        // about network failures. It is called from both the main thread and a worker.
        string result = string.Empty;
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
            request.Method = "GET";
            request.Timeout = TimeOutWait;
            request.KeepAlive = false;
            request.Proxy = null;
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    result = reader.ReadToEnd();
                }
            }
            response.Close();
            return result;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            compareResult = 0;
            serverResVersion = "-";
            return string.Empty;
        }
    }

    //获取版本号
    public string GetVersionString(string mainStr)
    {
        // Returns the text from the first character that parses as a number to the end, so
        // "ver=1.0.3" gives "1.0.3" with any trailing newline kept. Text with no digit gives an
        // empty string.
        float version = 0;
        for (int i = 0; i < mainStr.Length; i++)
        {
            if (float.TryParse(mainStr[i].ToString(), out version))
            {
                return mainStr.Substring(i);
            }
        }
        return string.Empty;
    }

    private void openUrl(string serverIP)
    {
    }
    #endregion

    #region 下载
    /// <summary>
    /// Written by the download thread and read each frame by Update and DownLoadRes.
    /// </summary>
    float downloadProgress = 0f;
    bool downloadEnd = false;
    string downloadError = null;

    /// <summary>
    /// Resumable download. If the target file exists, writing continues after its current length. A
    /// known length equal to the file's length finishes at once. Otherwise a range request fetches
    /// the rest. Any exception retries recursively, counted per URL in TryNumDic: the count reaches
    /// 13 before the 14th failed attempt sets downloadError and ends.
    /// </summary>
    public void DownLoadFile(System.Object args)
    {
        object[] param = args as object[];
        string url = param[0] as string;
        string filepath = param[1] as string;
        long beginPos = 0;
        if (param.Length > 2)
        {
            beginPos = Convert.ToInt64(param[2]);
        }

        long tempLength = 0;

        FileStream tempFS;
        if (File.Exists(filepath))
        {
            tempFS = File.OpenWrite(filepath);
            tempLength = tempFS.Length;
            // The file opens at position 0, so seeking from Current by its length moves to the
            // end.
            tempFS.Seek(tempLength, SeekOrigin.Current);
        }
        else
        {
            string dir = Path.GetDirectoryName(filepath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            tempFS = new FileStream(filepath, FileMode.Create);
            tempLength = 0;
        }

        HttpWebRequest tempRQ = null;
        try
        {
            if (beginPos == 0)
            {
                // Only the first attempt asks for the length. Retries pass the value along,
                // including -1 if the query failed.
                beginPos = this.GetFileContentLength(url);
            }
            if (beginPos != 0 && beginPos == tempLength)
            {
                tempFS.Close();
                this.downloadEnd = true;
                return;
            }
            tempRQ = (HttpWebRequest)WebRequest.Create(url);
            tempRQ.ReadWriteTimeout = ReadWriteTimeOut;
            tempRQ.Timeout = TimeOutWait;
            if (tempLength > 0)
            {
                tempRQ.AddRange((int)tempLength);
            }
            WebResponse tempWR = tempRQ.GetResponse();
            // The server's Content-Length covers only the requested range, so the bytes already on
            // disk are added. For example, 4 MB on disk plus 6 MB remaining gives 10 MB.
            long totalLength = tempWR.ContentLength + tempLength;
            long currentLength = tempLength;
            this.downloadProgress = (float)currentLength / totalLength;
            System.IO.Stream responseStream = tempWR.GetResponseStream();
            byte[] nbytes = new byte[bytebuff];
            int nReadSize = 0;
            do
            {
                // Each pass writes the previous chunk before reading the next, so the first pass
                // writes nothing and the last zero-byte read ends the loop.
                tempFS.Write(nbytes, 0, nReadSize);
                nReadSize = responseStream.Read(nbytes, 0, bytebuff);
                currentLength += nReadSize;
                this.downloadProgress = (float)currentLength / totalLength;
            } while (nReadSize > 0);
            // A short or over-long body throws, which sends the download into the retry path with
            // the partial file kept.
            if (currentLength != totalLength)
            {
                throw new Exception();
            }
            if (tempRQ != null)
            {
                tempRQ.Abort();
            }
            TryNumDic.Remove(url);
            tempFS.Flush();
            responseStream.Close();
            tempFS.Close();
            this.downloadEnd = true;
        }
        catch (Exception e)
        {
            if (tempRQ != null)
            {
                tempRQ.Abort();
            }
            tempFS.Close();
            if (TryNumDic.ContainsKey(url))
            {
                if (TryNumDic[url] > MaxTryTime)
                {
                    TryNumDic.Remove(url);
                    this.downloadError = e.ToString();
                    this.downloadEnd = true;
                }
                else
                {
                    TryNumDic[url]++;
                    this.DownLoadFile(new object[] { url, filepath, beginPos });
                }
            }
            else
            {
                TryNumDic.Add(url, 1);
                this.DownLoadFile(new object[] { url, filepath, beginPos });
            }
        }
    }

    /// <summary>
    /// Sends a GET request, takes Content-Length from the response headers and aborts before
    /// reading the body. Any exception returns -1.
    /// </summary>
    public long GetFileContentLength(string url)
    {
        HttpWebRequest tempRq = null;
        try
        {
            tempRq = (HttpWebRequest)WebRequest.Create(url);
            tempRq.Timeout = TimeOutWait;
            tempRq.ReadWriteTimeout = ReadWriteTimeOut;
            tempRq.Proxy = null;
            tempRq.KeepAlive = false;
            WebResponse tempRp = tempRq.GetResponse();
            tempRq.Abort();
            return tempRp.ContentLength;
        }
        catch (Exception)
        {
            if (tempRq != null)
            {
                tempRq.Abort();
            }
            return -1;
        }
    }

    /// <summary>
    /// Static, so attempt counts are shared per URL across instances. An entry is removed on
    /// success or when the download gives up.
    /// </summary>
    private static Dictionary<string, int> TryNumDic = new Dictionary<string, int>();
    #endregion
}
