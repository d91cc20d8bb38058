/*
 * Moves a file's bytes from an HTTP stream, or a seekable local stream, into a temp file beside
 * the target, and renames the temp file once it is complete. A caller gets the resume offset and
 * path from GetStartPosition and opens the source at that offset with GetStream. It then passes
 * the stream to Download for a plain file, or to DriveDownload once per encrypted piece. The
 * fields request and response hold the current HTTP exchange so that Stop and Dispose can abort
 * it. Results come back as a bool plus a TaskException reason.
 */
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace SyreBex.Service.UpDownLoad
{
    /// <summary>
    /// 下载一个文件：先写入 "本地路径 + 后缀" 的临时文件，写完并核对长度后改名为本地路径。
    /// 临时文件已有的字节即断点。Stop 中止当前传输；Dispose 只释放当前请求，之后还可以重新请求
    /// </summary>
    public abstract class DownLoadHelper
    {
        /// <summary>
        /// Each read copies up to 65,536 bytes. The same size is the starting MemoryStream capacity
        /// when a piece's length is unknown.
        /// </summary>
        private const int BlockSize = 64 * 1024;

        private HttpWebRequest request;
        private WebResponse response;

        /// <summary>
        /// 本地路径改变（换名）时发出新的路径
        /// </summary>
        public event Action<string> Started;

        /// <summary>
        /// 已写入的位置
        /// </summary>
        public event Action<long> Progressed;

        public event Action<string> Log;

        /// <summary>
        /// Only Stop sets this, and nothing clears it. After a Stop, every later copy loop exits
        /// before reading and the call reports TaskException.None.
        /// </summary>
        public bool IsStop { get; private set; }

        /// <summary>
        /// 停止后任务为等待（而不是暂停）
        /// </summary>
        public bool IsPauseToWait { get; private set; }

        public void Stop(bool isPauseToWait)
        {
            IsPauseToWait = isPauseToWait;
            IsStop = true;
            // IsStop is set before the request is aborted. A read that fails because of the abort
            // then lands in a catch that sees IsStop, so it is reported as None instead of
            // RequestError.
            Dispose();
        }

        /// <summary>
        /// 中止当前请求并关闭应答
        /// </summary>
        public void Dispose()
        {
            HttpWebRequest current = request;
            if (current != null)
            {
                current.Abort();
            }
            WebResponse currentResponse = response;
            if (currentResponse != null)
            {
                currentResponse.Close();
            }
            request = null;
            response = null;
        }

        /// <summary>
        /// 不与已有文件及其临时文件重名的本地路径："a.jpg" 依次试 "a(1).jpg"、"a(2).jpg" …
        /// </summary>
        public string CreateNewLocalPath(string localPath, string suffix)
        {
            string path = localPath;
            // Both the file and its temp file must be free, so a new task never lands on another
            // download's partial file. With an empty suffix, as Finish passes, only the file
            // itself is checked.
            while (File.Exists(FileHelper.PathTooLong(path)) || File.Exists(FileHelper.PathTooLong(path + suffix)))
            {
                path = Path.Combine(Path.GetDirectoryName(path), FileHelper.RenameFileName(Path.GetFileName(path)));
            }
            return path;
        }

        /// <summary>
        /// 断点：已有临时文件时从它的长度继续，否则新建空的临时文件从 0 开始。新任务先换成不重名的路径。
        /// 上次因磁盘空间不足失败时临时文件末尾可能不完整，从头开始
        /// </summary>
        public long GetStartPosition(object locker, string localPath, bool isNew, string suffix, out TaskException tex, out bool fromBeginning,
            out string originalLocalPath, bool isSpaceNotEnough)
        {
            tex = TaskException.Success;
            // The caller's lock makes choosing a free name and creating the temp file one step.
            // Two tasks sharing the lock therefore cannot pick the same path.
            lock (locker)
            {
                originalLocalPath = isNew ? CreateNewLocalPath(localPath, suffix) : localPath;
                Directory.CreateDirectory(Path.GetDirectoryName(originalLocalPath));
                string tempPath = FileHelper.PathTooLong(originalLocalPath + suffix);
                // With isSpaceNotEnough the existing temp file is ignored and recreated empty.
                // Otherwise its length, for example 3,145,728 bytes, becomes the offset the next
                // Range request starts from.
                if (!isSpaceNotEnough && File.Exists(tempPath))
                {
                    fromBeginning = false;
                    return new FileInfo(tempPath).Length;
                }
                // File.Create truncates any existing temp file to zero bytes, and the stream is
                // disposed at once, leaving an empty file.
                using (File.Create(tempPath))
                {
                }
                fromBeginning = true;
                return 0;
            }
        }

        /// <summary>
        /// 打开下载流：startPosition 大于 0 时按 Range 续传。失败时返回 null，retCode 为 HTTP 状态码（没有应答为 -1）
        /// </summary>
        /// <param name="traceId">作为 x-hw-trace-id 发送，为空时用 addressTraceId</param>
        /// <param name="headers">存储服务要求的请求头</param>
        /// <param name="addressTraceId">获取下载地址那次请求的 trace id</param>
        public virtual Stream GetStream(string url, out int retCode, out long contentLength, long startPosition, int timeout, string traceId = "",
            Dictionary<string, string> headers = null, string addressTraceId = null)
        {
            retCode = -1;
            contentLength = 0;
            try
            {
                HttpWebRequest current = WebRequest.CreateHttp(url);
                // The request is stored before it is sent, so Stop can abort it while GetResponse
                // is still waiting.
                request = current;
                current.Timeout = timeout;
                current.ReadWriteTimeout = timeout;
                string id = string.IsNullOrEmpty(traceId) ? addressTraceId : traceId;
                if (!string.IsNullOrEmpty(id))
                {
                    current.Headers["x-hw-trace-id"] = id;
                }
                if (headers != null)
                {
                    foreach (var item in headers)
                    {
                        current.Headers[item.Key] = item.Value;
                    }
                }
                if (startPosition > 0)
                {
                    // AddRange asks for the bytes from that offset to the end. For example, offset
                    // 1,048,576 sends "Range: bytes=1048576-".
                    current.AddRange(startPosition);
                }
                var currentResponse = (HttpWebResponse)current.GetResponse();
                response = currentResponse;
                retCode = (int)currentResponse.StatusCode;
                // For a range request this is the length of the remaining part, not of the whole
                // file. It is -1 when the server omits the length.
                contentLength = currentResponse.ContentLength;
                return currentResponse.GetResponseStream();
            }
            catch (WebException ex)
            {
                // Error statuses such as 404 or 416 arrive here as a WebException that carries a
                // response, whose status is kept and which is then closed. Exceptions other than
                // WebException propagate to the caller.
                var errorResponse = ex.Response as HttpWebResponse;
                if (errorResponse != null)
                {
                    retCode = (int)errorResponse.StatusCode;
                    errorResponse.Close();
                }
                LogHelper.WriteErrorLog("[DownLoadHelper] " + retCode + " " + ex.Message);
                Log?.Invoke("请求失败：" + retCode);
                return null;
            }
        }

        /// <summary>
        /// 把 responseStream 写入临时文件的 startPosition 处，完成后核对长度并改名
        /// </summary>
        public bool Download(string uniqueId, string url, long totalLength, string localPath, bool isLocalFileDownload, string suffix,
            Stream responseStream, bool fromBeginning, long startPosition, out TaskException tex)
        {
            Log?.Invoke("下载 " + uniqueId + (isLocalFileDownload ? " 本地文件 " : " ") + url);
            // Only the remaining bytes need space: a totalLength of 10 MB with a startPosition of
            // 4 MB needs 6 MB free.
            if (!HasDiskSpace(localPath, totalLength - startPosition))
            {
                tex = TaskException.SpaceNotEnough;
                return false;
            }
            string tempPath = FileHelper.PathTooLong(localPath + suffix);
            try
            {
                // When fromBeginning is set, the file is recreated empty. Otherwise the existing
                // file is opened, and the bytes before startPosition are kept.
                using (var fileStream = new FileStream(tempPath, fromBeginning ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
                {
                    // SetLength cuts off any bytes past the resume offset, so data written beyond
                    // it in an earlier attempt is overwritten rather than appended to.
                    fileStream.SetLength(startPosition);
                    fileStream.Position = startPosition;
                    // 网络流已从断点开始；本地文件流从头打开，移到断点
                    if (responseStream.CanSeek)
                    {
                        responseStream.Position = startPosition;
                    }
                    var buffer = new byte[BlockSize];
                    long position = startPosition;
                    int read;
                    // IsStop is tested before each read. Progressed reports the absolute position
                    // in the file, not the bytes copied in this call.
                    while (!IsStop && (read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fileStream.Write(buffer, 0, read);
                        position += read;
                        Progressed?.Invoke(position);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is WebException)
            {
                LogHelper.WriteErrorLog(ex);
                // An exception caused by Stop aborting the request is reported as None rather than
                // as a request error.
                tex = IsStop ? TaskException.None : TaskException.RequestError;
                return false;
            }
            if (IsStop)
            {
                tex = TaskException.None;
                return false;
            }
            return Finish(totalLength, localPath, tempPath, out tex);
        }

        /// <summary>
        /// 下载并解密一个分片，写在临时文件的 startPosition 处；最后一片写完后核对长度并改名。
        /// 解密失败（密钥不对）时为 DownloadFileLimit
        /// </summary>
        /// <param name="fek">文件密钥（十六进制）</param>
        /// <param name="iv">IV（十六进制）</param>
        /// <param name="progress">每个加密字节对应的明文字节数，用于报告进度</param>
        public bool DriveDownload(KeyUUidType keyType, long startPosition, long totalLength, string localPath, string fek, string iv, long contentLength,
            string suffix, Stream responseStream, double progress, bool lastFrame, out TaskException tex)
        {
            byte[] plain;
            try
            {
                // The whole encrypted piece is buffered in memory because it is decrypted in one
                // call. The initial capacity is the response length when that is known.
                var encrypted = new MemoryStream(contentLength > 0 ? (int)contentLength : BlockSize);
                var buffer = new byte[BlockSize];
                int read;
                while (!IsStop && (read = responseStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    encrypted.Write(buffer, 0, read);
                    // progress scales encrypted bytes to plaintext bytes. For example, 0.5 with
                    // 2,000 bytes read reports startPosition + 1,000.
                    Progressed?.Invoke(startPosition + (long)(encrypted.Length * progress));
                }
                if (IsStop)
                {
                    tex = TaskException.None;
                    return false;
                }
                // fek and iv arrive as hex strings. A CryptographicException or FormatException
                // raised while converting or decrypting is reported below as DownloadFileLimit.
                plain = AESCBCUtils.Decrypt(encrypted.ToArray(), AESCBCUtils.strToToHexByte(fek), AESCBCUtils.strToToHexByte(iv));
            }
            catch (Exception ex) when (ex is IOException || ex is WebException)
            {
                LogHelper.WriteErrorLog(ex);
                tex = IsStop ? TaskException.None : TaskException.RequestError;
                return false;
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException)
            {
                LogHelper.WriteErrorLog(keyType + " decrypt failed: " + ex.Message);
                tex = TaskException.DownloadFileLimit;
                return false;
            }
            if (!HasDiskSpace(localPath, plain.Length))
            {
                tex = TaskException.SpaceNotEnough;
                return false;
            }
            string tempPath = FileHelper.PathTooLong(localPath + suffix);
            using (var fileStream = new FileStream(tempPath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read))
            {
                // Truncating to startPosition discards anything beyond this piece's offset, so
                // pieces must be written in order. Writing an earlier piece drops any later piece
                // already in the file.
                fileStream.SetLength(startPosition);
                fileStream.Position = startPosition;
                fileStream.Write(plain, 0, plain.Length);
            }
            Progressed?.Invoke(startPosition + plain.Length);
            // Only the last piece is length-checked and renamed. Earlier pieces leave their data
            // in the temp file and return Success.
            if (lastFrame)
            {
                return Finish(totalLength, localPath, tempPath, out tex);
            }
            tex = TaskException.Success;
            return true;
        }

        /// <summary>
        /// 解开加密的文件密钥：前 16 字节为 IV，其余用用户密钥（云盘或云相册）解密，得到十六进制的文件密钥。
        /// 解不开时返回空串
        /// </summary>
        public string GetDecryptFek(KeyUUidType keyType, string encFek)
        {
            try
            {
                // The hex decodes to an IV in bytes 0–15, followed by the ciphertext. For example,
                // 96 hex characters give 48 bytes: a 16-byte IV and 32 bytes of ciphertext. Input
                // shorter than 16 bytes throws, and the method then returns the empty string.
                byte[] data = AESCBCUtils.strToToHexByte(encFek);
                byte[] iv = new byte[16];
                byte[] cipher = new byte[data.Length - 16];
                Array.Copy(data, iv, 16);
                Array.Copy(data, 16, cipher, 0, cipher.Length);
                // CloudphotoKey uses the photo key stored from keyType 3. Every other key type
                // uses the sync key stored from keyType 1.
                byte[] userKey = keyType == KeyUUidType.CloudphotoKey ? ShareData.UserInfo.G_CloudPhotoUserKey_Sefek : ShareData.UserInfo.G_SyncUserKey;
                return System.Text.Encoding.UTF8.GetString(AESCBCUtils.Decrypt(cipher, userKey, iv));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("GetDecryptFek " + keyType + ": " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// 核对临时文件长度（totalLength 为 0 时不核对）后改名为本地路径；本地路径已被占用时换一个不重名的路径
        /// </summary>
        private bool Finish(long totalLength, string localPath, string tempPath, out TaskException tex)
        {
            // A totalLength of 0 or less skips the check. Otherwise, 999 bytes against an expected
            // 1,000 fails, and the temp file is left in place.
            if (totalLength > 0 && new FileInfo(tempPath).Length != totalLength)
            {
                Log?.Invoke("文件长度不符：" + new FileInfo(tempPath).Length + "/" + totalLength);
                tex = TaskException.RequestError;
                return false;
            }
            string target = localPath;
            // If the target file exists by now, a free name is chosen and announced through
            // Started so the caller can follow the new path.
            if (File.Exists(FileHelper.PathTooLong(target)))
            {
                target = CreateNewLocalPath(localPath, string.Empty);
                Started?.Invoke(target);
            }
            File.Move(tempPath, FileHelper.PathTooLong(target));
            tex = TaskException.Success;
            return true;
        }

        private static bool HasDiskSpace(string localPath, long length)
        {
            // The value from GetDiskFreeSpace is multiplied by 1,048,576 before being compared
            // with the needed byte count. A value of 100 therefore allows up to 104,857,600 bytes.
            return FileHelper.GetDiskFreeSpace(Path.GetFullPath(localPath)) * 1024 * 1024 >= length;
        }
    }
}
