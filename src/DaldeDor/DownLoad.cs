/*
 * Keeps local files in sync with a remote file list over HTTP. DownMgr downloads the list,
 * compares each entry's md5 with a locally saved list, then fetches the differing files one at a
 * time through a single Downloader, giving each item up to three attempts. Downloader starts
 * WebClient async transfers, but completions are only queued under a lock in doneTasks. The result
 * handlers run later, when the owner calls Update and that queue is drained. Zip mode fetches name
 * plus '.zip' and extracts it beside the target, and the static zip helpers also produce those
 * archives for FileListBuilder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.ComponentModel;
using LitJson;


namespace DaldeDor
{
    /// <summary>
    /// bytesDown and progress are single shared counters. Each DownloadFile call resets them and
    /// the WebClient progress event overwrites them, so they describe one transfer at a time, which
    /// matches how DownMgr uses this class.
    /// </summary>
    public class Downloader
    {
        /// <summary>
        /// Finished DownloadInfo records waiting for ProcessTasks, filled by the completion event
        /// or by a failed start. The list is also the lock object guarding it across threads.
        /// </summary>
        private List<DownloadInfo> doneTasks = new List<DownloadInfo>();
        public long bytesDown = 0;
        public int progress = 0;
        /// <summary>
        /// Both prefixes are joined to file names by plain concatenation in Download, so each needs
        /// its own trailing separator: localPath 'cache/' with name 'ui/a.bin' gives
        /// 'cache/ui/a.bin'.
        /// </summary>
        public string remotePath;
        public string localPath;
        public Downloader()
        {
        }

        /// <summary>
        /// Drains the queue in FIFO order, taking one record under the lock and running its
        /// callback outside it. The count is re-checked on every pass, so a record queued by a
        /// callback, such as a retry that fails to start, is handled in the same call.
        /// </summary>
        public void ProcessTasks()
        {
            while(true)
            {
                DownloadInfo task;
                lock (doneTasks)
                {
                    if (doneTasks.Count == 0)
                    {
                        break;
                    }
                    task = doneTasks[0];
                    doneTasks.RemoveAt(0);
                }
                // Callbacks therefore run on whatever thread calls ProcessTasks through
                // DownMgr.Update, not on the thread that raised the WebClient event.
                task.callback(task);
            }            
        }

        public void Download(string fileName, DownloadResultHandler callbackFunc, object param, bool bZipFile)
        {
            DownloadFile(remotePath + fileName, localPath + fileName, callbackFunc, param, bZipFile);
        }

        
        /// <summary>
        /// The local path must contain a '/' so its folder can be created first; for
        /// 'cache/ui/a.bin' the folder 'cache/ui' is created.
        /// </summary>
        void DownloadFile(string url, string localFile, DownloadResultHandler callbackFunc, object param, bool bZipFile)
        {
            int idx = localFile.LastIndexOf('/');
            string dir = localFile.Substring(0, idx);
            Directory.CreateDirectory(dir);
            ///<设置参数
            DownloadInfo info = new DownloadInfo();
            info.url = url;
            info.localFile = localFile;
            info.callback = callbackFunc;
            info.param = param;
            // url and localFile are stored without the '.zip' suffix. The suffix is added only to
            // the request and the saved file, and DownloadCompleted appends it again to find the
            // archive.
            info.zipMode = bZipFile;

            //< 下载线程
            bytesDown = 0;
            progress = 0;
            try
            {                
                WebClient client = new WebClient();
                //注册事件  
                client.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadCompleted);
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                // The current time, to the minute, is appended as a query string, so the request
                // URL changes every minute. info travels as the user state and returns as
                // e.UserState. In zip mode 'ui/a.bin' is requested as 'ui/a.bin.zip?<stamp>' and
                // saved as localFile plus '.zip'.
                client.DownloadFileAsync(new Uri(url + (info.zipMode ? ".zip" : string.Empty)+"?"+DateTime.Now.ToString("yyyyMMddHHmm")), localFile + (info.zipMode ? ".zip" : string.Empty), info);  
            }
            catch(WebException e)
            {
                Console.WriteLine(e.ToString());
                if(e.Status == WebExceptionStatus.ProtocolError)
                {
                    Console.WriteLine("Are you behind a firewall?  If so, go through the proxy server.");
                }
                // A start failure is queued like a completion, so the handler still receives
                // BeginAsyncFail through ProcessTasks.
                info.result = DownErrCode.BeginAsyncFail;
                lock (doneTasks)
                {
                    doneTasks.Add(info);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("{0}\n{1}", e.Message, e.StackTrace);
            }            
        }

        /// <summary>
        /// Each event replaces the counters rather than adding to them. DownMgr.progress reads
        /// bytesDown live while the transfer runs.
        /// </summary>
        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            bytesDown = e.BytesReceived;
            progress = e.ProgressPercentage;
        }

        /// <summary>
        /// Called when WebClient finishes, cancels or fails. A finished transfer is OK unless
        /// extraction throws in zip mode; errors and cancellations become CancelOrError.
        /// </summary>
        void DownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            DownloadInfo info = e.UserState as DownloadInfo;

            if(!e.Cancelled && e.Error == null)
            {
                info.result = DownErrCode.OK;
                if (info.zipMode)
                {
                    Console.WriteLine("begin unzip");
                    try
                    {
                        // Extracts into the folder of localFile. The archive is deleted only if
                        // extraction returned without throwing; otherwise it stays on disk.
                        DownMgr.UnzipFile(info.localFile + ".zip", Path.GetDirectoryName(info.localFile));
                        File.Delete(info.localFile + ".zip");
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Unzip fail.");
                        info.result = DownErrCode.CancelOrError;
                        Console.WriteLine(ex.Message);
                    }
                }
            }
            else
            {
                Console.WriteLine("download fail. {0}", info.url);
                info.result = DownErrCode.CancelOrError;
            }

            //< 将事件回调交给主线程处理
            try
            {
                // Only queues the record; its handler runs on the next ProcessTasks call.
                lock (doneTasks)
                {
                    doneTasks.Add(info);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("callback exception {0}\n{1}\n{2}", info.url, ex.Message, ex.StackTrace);
            }
        }
    }

    public delegate void DelegateDownFail(string file);
    public delegate void DelegateUpdateDone();

    /// <summary>
    /// Runs one update pass: call Begin once, then call Update repeatedly, because every handler
    /// below runs inside Update. updateDone fires when nothing remains to fetch. callback receives
    /// a name after three failed attempts or a list read error.
    /// </summary>
    public class DownMgr
    {
        /// <summary>
        /// Set when the list name ends in '.zip'. The list is then fetched zipped and unzipped
        /// under its plain name.
        /// </summary>
        bool bFileListInZip = false;
        bool bZipAllFile = false;
        //remote path base
        string localPath;
        string remotePath;
        //filelist name 
        string remoteFileList;
        string localFileList;
        //FileList info
        JsonFileList remoteJsonList;
        JsonFileList localJsonList;
        //callback
        DelegateDownFail callback = null;
        DelegateUpdateDone updateDone = null;
        //file to download
        List<string> listNeedDownload = null;
        //download info
        bool bDownloading = false;
        bool bPaused = false;
        /// <summary>
        /// totalBytes is the sum of the list 'size' values of the files to fetch, and downBytes
        /// counts the bytes of files already finished. progress combines the two.
        /// </summary>
        int totalFiles = 0;
        int remainFiles = 0;
        long totalBytes = 0;
        long downBytes = 0;
        string curFile = string.Empty;
        /// <summary>
        /// Consecutive failures of the current item. A success resets it to 0, and the third
        /// failure in a row ends retrying.
        /// </summary>
        int failTimes = 0;

        //下载器
        Downloader loader = new Downloader();
        // bAllFileInZip 默认 false：各文件原样下载，不加 .zip、不解压
        public DownMgr(string fileListName, bool bAllFileInZip = false)
        {
            bZipAllFile = bAllFileInZip;
            // 'filelist.json.zip' becomes remote name 'filelist.json' and local copy
            // 'localfilelist.json', and the list is then downloaded in zip mode.
            if(fileListName.Substring(fileListName.Length - 4,4) == ".zip")
            {
                bFileListInZip = true;
                remoteFileList = fileListName.Substring(0, fileListName.Length - 4);
            }
            else
            {
                remoteFileList = fileListName;
            }
            
            localFileList = "local"+remoteFileList;
        }

        /// <summary>
        /// Writes an archive with one entry at compression level 6. The whole source is read into
        /// memory, and the entry is named after the last path segment, so 'out/ui/a.bin' is stored
        /// as 'a.bin' and later extracts beside its target file.
        /// </summary>
        public static void ZipCompressFile(string zipedFileName, string sourceFile)
        {
            int compressionLevel = 6;
            ICSharpCode.SharpZipLib.Zip.ZipOutputStream oZipStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(File.Create(zipedFileName));
            oZipStream.SetLevel(compressionLevel);

            try
            {
                FileStream oReader = File.OpenRead(sourceFile);
                byte[] oReadBytes = new byte[oReader.Length];
                oReader.Read(oReadBytes, 0, oReadBytes.Length);

                int indexBegin = Math.Max(sourceFile.LastIndexOf("/"), sourceFile.LastIndexOf("\\"));
                string fileName = sourceFile.Substring(indexBegin + 1);
                ICSharpCode.SharpZipLib.Zip.ZipEntry oZipEntry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(fileName);
                oZipEntry.DateTime = DateTime.Now;

                oReader.Close();

                oZipStream.PutNextEntry(oZipEntry);
                oZipStream.Write(oReadBytes, 0, oReadBytes.Length);
            }
            catch
            {

            }
            oZipStream.Finish();
            oZipStream.Close();
        }
        /// <summary>
        /// 把压缩数据解压缩到指定的目录
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="directoryName"></param>
        public static void UnzipBytes(byte[] bytes, string directoryName)
        {
            UnzipData(new MemoryStream(bytes), directoryName);
        }

        public static void UnzipFile(string filePath, string directoryName)
        {
            UnzipData(File.OpenRead(filePath), directoryName);
        }

        /// <summary>
        /// Creates missing ancestor folders first by recursing on the parent path, then creates the
        /// folder itself.
        /// </summary>
        static void CreateDirectoryRecursion(string directoryName)
        {
            //< 创建目录            
            if(!Directory.Exists(directoryName))
            {
                if(!Directory.Exists(Path.GetDirectoryName(directoryName)))
                {
                    CreateDirectoryRecursion(Path.GetDirectoryName(directoryName));
                }
                Directory.CreateDirectory(directoryName);
            }
        }

        /// <summary>
        /// Entry names are lowercased before extraction, which matches the lowercased names
        /// FileListBuilder records; an entry 'B.txt' is written as 'b.txt'.
        /// </summary>
        public static void UnzipData(Stream zipDataStream, string directoryName)
        {
            // This assigns a static setting of the zip library, so it also applies to every later
            // zip stream in the process.
            ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = 0;
            ICSharpCode.SharpZipLib.Zip.ZipInputStream zipInputStream = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(zipDataStream);
            //< 创建目录            
            CreateDirectoryRecursion(directoryName);

            // The trailing separator makes the prefix test below exact, so base 'res/' does not
            // accept 'res2/x'.
            string baseFullPath = Path.GetFullPath(directoryName);
            if (!baseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFullPath = baseFullPath + Path.DirectorySeparatorChar;
            }

            ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry;
            while ((theEntry = zipInputStream.GetNextEntry()) != null)
            {
                string name = theEntry.Name.ToLower();
                if(directoryName.EndsWith("/"))
                {
                    name = directoryName + name;
                }
                else
                {
                    name = directoryName + "/" + name;
                }

                //< 只解压到目标目录之内
                if (!Path.GetFullPath(name).StartsWith(baseFullPath, StringComparison.Ordinal))
                {
                    Console.WriteLine("Skip zip entry {0}", theEntry.Name);
                    continue;
                }

                if (!Directory.Exists(Path.GetDirectoryName(name)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(name));
                }
                // A directory entry needs nothing beyond the parent folder created above.
                if (theEntry.IsDirectory)
                {
                    continue;
                }
                FileStream streamWriter = File.Create(name);
           
                int size = 2048*2;
                byte[] data = new byte[size];
                // Copies in 4096-byte chunks until Read returns 0 at the end of the entry.
                while (true)
                {
                    size = zipInputStream.Read(data, 0, data.Length);
                    if (size > 0)
                    {
                        streamWriter.Write(data, 0, size);
                    }
                    else
                    {
                        break;
                    }
                }

                streamWriter.Close();
            }
            zipInputStream.Close();
        }

        /// <summary>
        /// Does not stop the current transfer. OnDownFile checks the flag before it starts the next
        /// file.
        /// </summary>
        public void Pause()
        {
            bPaused = true;
        }

        /// <summary>
        /// Restarts curFile only when nothing is in flight. That covers both a paused queue and a
        /// file whose retries ran out.
        /// </summary>
        public void Resume()
        {
            bPaused = false;
            if(!bDownloading)
            {
                bDownloading = true;
                loader.Download(curFile, OnDownFile, listNeedDownload, bZipAllFile);
            }
        }        

        public bool ContainsFile(string fileName)
        {
            // Checks the list loaded by CompareFileList, so it returns false until that has run.
            return (localJsonList != null) && (localJsonList.Find(fileName) != null);
        }

        public float progress
        {
            get
            {
                if(totalBytes <= 0)
                {
                    return 0.0f;
                }
                // Adds finished bytes to the live count of the current transfer: with totalBytes
                // 1000, 600 finished and 200 received so far, the result is 0.8. The value stays 0
                // until a list has been compared with something to fetch.
                return ((float)(downBytes + loader.bytesDown)) / ((float)totalBytes);
            }
        }

        public string curDownloadingFile
        {
            get { return curFile; }
        }        

        //////////////////////////////////////////////////////////////////////////
        public void Begin(string url, string localDir, DelegateDownFail onDownFail, DelegateUpdateDone onUpdated)
        {            
            //< 保存参数
            updateDone = onUpdated;
            callback = onDownFail;
            remotePath = url;
            localPath = localDir;
            // The loader paths must be set before the first Download, since names are joined to
            // them there. The list lands in localPath and goes to OnFileListDown.
            loader.remotePath = remotePath;
            loader.localPath = localPath;

            //< 复位记数
            remainFiles = 0;
            totalFiles = 0;
            totalBytes = 0;
            downBytes = 0;
            curFile = remoteFileList;
            bDownloading = true;
            loader.Download(remoteFileList, OnFileListDown, null, bFileListInZip);
        }

        public void Update()
        {
            // No result handler runs until this drains the completed downloads, so the caller must
            // invoke it regularly.
            loader.ProcessTasks();
        }

        void OnFileListDown(DownloadInfo info)
        {
            if(info.result == DownErrCode.OK)
            {
                failTimes = 0;
                CompareFileList();
            }
            else
            {
                failTimes++;
                // After the first and second failures the list is fetched again, and the third
                // failure reports remoteFileList, so the list gets three attempts in all.
                if (failTimes < 3)
                {
                    loader.Download(remoteFileList, OnFileListDown, null, bFileListInZip);
                }
                else
                {
                    if (callback != null)
                    {
                        callback(remoteFileList);
                    }
                }

            }
        }

        //< 比对列表
        void CompareFileList()
        {
            // Reads the just-downloaded remote list from localPath, and the saved local list if
            // one exists. A missing local list counts as empty, so every remote file gets queued.
            listNeedDownload = new List<string>();
            try
            {
                //< 加载服务器list文件
                remoteJsonList = JsonMapper.ToObject<JsonFileList>(File.ReadAllText(localPath + remoteFileList));
                //< 加载本地list文件
                if (File.Exists(localPath + localFileList))
                {
                    localJsonList = JsonMapper.ToObject<JsonFileList>(File.ReadAllText(localPath + localFileList));
                }
                if (localJsonList == null)
                {
                    localJsonList = new JsonFileList();
                }

                foreach (JsonFileInList jfil in remoteJsonList.files)
                {
                    //< 检查本地文件 md5是否一致
                    JsonFileInList jfilLocal = localJsonList.Find(jfil.name);
                    // A file is fetched when it is absent locally or its md5 differs. For two such
                    // entries of size 300 and 700, totalBytes becomes 1000.
                    if (jfilLocal == null || jfil.md5 != jfilLocal.md5)
                    {
                        //< 记录需要下载的文件名
                        listNeedDownload.Add(jfil.name);
                        //< 记录需要下载文件的总大小
                        totalBytes += jfil.size;
                    }
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine("{0}\n{1}", ex.Message, ex.StackTrace);
                // A read or parse error reports the list name and ends the pass without calling
                // updateDone.
                if (callback != null)
                {
                    callback(remoteFileList);
                }
                return;
            }

            //< 检查待下载列表
            if (listNeedDownload.Count > 0)
            {
                //< 记录需要下载的文件数量
                totalFiles = listNeedDownload.Count;
                remainFiles = totalFiles;

                //< 处理第一个文件
                string fileName = listNeedDownload[0];
                curFile = fileName;
                bDownloading = true;
                failTimes = 0;
                // Only the first file starts here; OnDownFile chains the rest one at a time.
                loader.Download(fileName, OnDownFile, listNeedDownload, bZipAllFile);                
            }
            else
            {
                //< 下载成功的回调
                if (updateDone != null)
                {
                    // Nothing differs, so the pass completes at once.
                    updateDone();
                }
            }
        }

        /// <summary>
        /// listNeedDownload[0] is the file in flight, because it is removed only after a success.
        /// </summary>
        void OnDownFile(DownloadInfo info)
        {
            bDownloading = false;
            if (info.result == DownErrCode.OK)
            {
                //< 下载成功
                failTimes = 0;

                //< 写入本地文件名文件
                string fileName = listNeedDownload[0];
                localJsonList.Add(remoteJsonList.Find(fileName));                
                // The local list is rewritten after each success, so a pass that is cut short
                // later re-fetches only the files not yet recorded.
                File.WriteAllText(localPath + localFileList, JsonMapper.ToJson(localJsonList));                

                //< 累加下载好的总字节
                downBytes += loader.bytesDown;
                loader.bytesDown = 0;

                //< 继续处理下一个文件
                listNeedDownload.RemoveAt(0);
                remainFiles--;

                //< 继续检查
                if(listNeedDownload.Count > 0)
                {
                    fileName = listNeedDownload[0];
                    curFile = fileName;
                    // While paused, curFile names the next file but nothing starts; Resume picks
                    // it up.
                    if(!bPaused)
                    {
                        bDownloading = true;
                        loader.Download(fileName, OnDownFile, listNeedDownload, bZipAllFile);
                    }                    
                }
                else
                {
                    //< 下载成功的回调
                    if (updateDone != null)
                    {
                        updateDone();
                    }
                }

            }
            else
            {
                failTimes++;

                if (failTimes < 3)
                {
                    bDownloading = true;
                    // Retries the same file. After the third failure the handler reports
                    // info.localFile, a local path, whereas list failures report the list name.
                    loader.Download(curFile, OnDownFile, listNeedDownload, bZipAllFile);
                }
                else
                {
                    if (callback != null)
                    {
                        callback(info.localFile);
                    }
                }

            }

        }

    }

}
