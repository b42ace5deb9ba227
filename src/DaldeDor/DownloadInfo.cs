/*
 * Holds one download request and its outcome: the source URL and local target file, a flag for a
 * zip-compressed reply, a free-form param, and a callback that takes this same object.
 */
using UnityEngine;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using Debug = UnityEngine.Debug;
using SLua;

namespace DaldeDor
{
    // Plain order: the values never leave the client.
    public enum DownErrCode
    {
        Invalid,
        OK,
        BeginAsyncFail,
        CancelOrError,
    }

    public delegate void DownloadResultHandler(DownloadInfo info);

    public class DownloadInfo
    {
        /// <summary>
        /// A fresh request stays Invalid until a result is assigned, so it cannot be mistaken for
        /// OK.
        /// </summary>
        public DownErrCode result = DownErrCode.Invalid;
        public string url;
        public string localFile;
        public DownloadResultHandler callback;
        public object param;  // 其它杂项参数，要使用时类型转换
        public bool zipMode;  // 服务器是否对发送的结果启用zip压缩，默认不使用
    }
}
