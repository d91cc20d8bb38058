/*
 * Checks for, downloads and runs client upgrades. RequestCheckUpgrade calls QueryLatestVersion,
 * which posts a fixed request body, picks component 1 and compares its version with the running
 * one. The resulting state is then renamed for user-started checks. CheckUpdate filters that
 * result against the postponement time that PostponeReminder stores in the settings file. A caller
 * then passes the model's address to DownloadInstaller and the returned path to RunInstaller,
 * which starts the package only after its signature verifies.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using SyreBex.Global;
using SyreBex.Model.UpdateModels;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;

namespace SyreBex.Service
{
    /// <summary>
    /// 客户端升级：向升级服务（UPDATESERVER + InterfaceDescription.UpdateUrl）查询客户端组件的最新版本并与运行中的版本比较，
    /// 下载新版本安装包，安装包通过数字签名验证后才运行
    /// </summary>
    public class UpdateSoftwareManager
    {
        /// <summary>
        /// The class keeps no per-instance state, so every caller works through this one instance
        /// and the same settings file.
        /// </summary>
        private static readonly UpdateSoftwareManager instance = new UpdateSoftwareManager();

        /// <summary>
        /// 用户推迟提醒的截止时间，保存在设置文件中
        /// </summary>
        private const string RemindSection = "Update";
        private const string RemindKey = "RemindTime";

        public static UpdateSoftwareManager Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 自动检查（如登录时）：有新版本，且为强制升级或不在用户推迟提醒的时间内时返回检查结果，否则返回 null
        /// </summary>
        public UpdateParameterModel CheckUpdate(CheckUpdaeStatuTimeTypes statuTime)
        {
            UpdateParameterModel model = RequestCheckUpgrade(statuTime);
            LogHelper.WriteTraceLog("[UpdateSoftwareManager.CheckUpdate]" + statuTime + ":" + model.UpdateStateType);
            // Only the plain HasNewer state continues. A UserChecked check has its states renamed,
            // so it never gets past this step.
            if (model.UpdateStateType != UpdateStateTypes.HasNewer)
            {
                return null;
            }
            // A forced upgrade ignores postponement. Example: postponed at 10:00 for one day, a
            // check at 15:00 returns null unless forceUpgrade is set, and from 10:00 the next day
            // it returns the model.
            if (!model.ForceUpgrade && DateTime.Now < GetRemindTime())
            {
                return null;
            }
            return model;
        }

        /// <summary>
        /// 查询是否有新版本。托盘菜单的检查（UserChecked）得到 CheckForUpdates_* 状态：NoConnection、ConnectionFailed、
        /// Found_Latest、UpToDate；其它时机得到 CheckError、Timeout、HasNewer、NoNewer
        /// </summary>
        public UpdateParameterModel RequestCheckUpgrade(CheckUpdaeStatuTimeTypes statuTime)
        {
            UpdateParameterModel model = new UpdateParameterModel { CheckTimeType = statuTime };
            UpdateStateTypes state = QueryLatestVersion(model);
            if (statuTime == CheckUpdaeStatuTimeTypes.UserChecked)
            {
                // User-started checks map every state; Timeout and NoNetork both fall to the
                // default, NoConnection.
                switch (state)
                {
                    case UpdateStateTypes.HasNewer:
                        state = UpdateStateTypes.CheckForUpdates_Found_Latest;
                        break;
                    case UpdateStateTypes.NoNewer:
                        state = UpdateStateTypes.CheckForUpdates_UpToDate;
                        break;
                    case UpdateStateTypes.CheckError:
                        state = UpdateStateTypes.CheckForUpdates_ConnectionFailed;
                        break;
                    default:
                        state = UpdateStateTypes.CheckForUpdates_NoConnection;
                        break;
                }
            }
            else if (state == UpdateStateTypes.NoNetork)
            {
                // For other checks only NoNetork changes. Timeout is kept, so callers can tell it
                // apart from other errors.
                state = UpdateStateTypes.CheckError;
            }
            model.UpdateStateType = state;
            return model;
        }

        /// <summary>
        /// 向升级服务查询客户端组件（componentID 1）的最新版本。高于运行中的版本时把新版本写入 model 并返回 HasNewer；
        /// 没有应答返回 NoNetork（超时为 Timeout），应答出错或无法解析返回 CheckError
        /// </summary>
        private UpdateStateTypes QueryLatestVersion(UpdateParameterModel model)
        {
            string responseText;
            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(ServerConfigHelper.GetServerAddress(ServiceAddressEnum.UPDATESERVER) + InterfaceDescription.UpdateUrl);
                request.Method = "POST";
                // 30000 ms bounds both the request stream and the answer. Expiry surfaces below as
                // a WebException with status Timeout.
                request.Timeout = 30000;
                request.ContentType = "application/json;charset=UTF-8";
                byte[] data = Encoding.UTF8.GetBytes(InterfaceDescription.UpdateServerRequestBody);
                // ContentLength must match the bytes written to the request stream, or closing the
                // stream fails.
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    responseText = reader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                LogHelper.WriteErrorLog("[UpdateSoftwareManager.QueryLatestVersion]" + ex.Status + ":" + ex.Message);
                if (ex.Status == WebExceptionStatus.Timeout)
                {
                    return UpdateStateTypes.Timeout;
                }
                // A WebException that carries a response means the server answered with an error
                // status, so it counts as CheckError. With no response, the server was never
                // reached.
                return ex.Response == null ? UpdateStateTypes.NoNetork : UpdateStateTypes.CheckError;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[UpdateSoftwareManager.QueryLatestVersion]" + ex.Message);
                return UpdateStateTypes.CheckError;
            }

            CheckUpdateResponse answer = UpdateHelper.JsonToObject<CheckUpdateResponse>(responseText);
            // Status "0" marks success. A null result or any other status is logged with the raw
            // body and reported as CheckError.
            if (answer == null || answer.status != "0")
            {
                LogHelper.WriteErrorLog("[UpdateSoftwareManager.QueryLatestVersion]answer:" + responseText);
                return UpdateStateTypes.CheckError;
            }
            CheckUpdateResponse.Component component = answer.components == null ? null : answer.components.FirstOrDefault(c => c.componentID == "1");
            // An answer without component 1 means there is nothing to upgrade, not an error.
            if (component == null)
            {
                return UpdateStateTypes.NoNewer;
            }
            Version latest;
            Version running;
            if (!Version.TryParse(component.version, out latest) || !Version.TryParse(ShareData.UserPropertiesShow.Version, out running))
            {
                LogHelper.WriteErrorLog("[UpdateSoftwareManager.QueryLatestVersion]version:" + component.version);
                return UpdateStateTypes.CheckError;
            }
            if (latest <= running)
            {
                return UpdateStateTypes.NoNewer;
            }
            // The model is filled only on HasNewer; for every other state these fields stay unset.
            model.Version = component.version;
            model.Description = component.description;
            model.DownloadUrl = component.url;
            model.ForceUpgrade = component.forceUpgrade;
            return UpdateStateTypes.HasNewer;
        }

        /// <summary>
        /// 下载新版本安装包到升级目录，progress 报告（已下载字节, 总字节，未知时为 -1）。返回安装包路径，失败时返回 null 且不留下文件
        /// </summary>
        public string DownloadInstaller(UpdateParameterModel model, Action<long, long> progress)
        {
            string path = null;
            try
            {
                string directory = FileHelper.UserLocalPath + "Update";
                Directory.CreateDirectory(directory);
                // The name is the last segment of the address path, since a query string is not
                // part of LocalPath. File.Create below overwrites an earlier package of the same
                // name.
                path = Path.Combine(directory, Path.GetFileName(new Uri(model.DownloadUrl).LocalPath));
                HttpWebRequest request = WebRequest.CreateHttp(model.DownloadUrl);
                request.Timeout = 30000;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = File.Create(path))
                {
                    byte[] buffer = new byte[81920];
                    long done = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                        done += read;
                        // Progress is reported after each block of up to 81920 bytes. The total is
                        // ContentLength, which is -1 when the server sends no length.
                        progress?.Invoke(done, response.ContentLength);
                    }
                }
                LogHelper.WriteTraceLog("[UpdateSoftwareManager.DownloadInstaller]" + path);
                return path;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("[UpdateSoftwareManager.DownloadInstaller]" + ex.Message);
                // The using blocks have already closed the file here, so a partial download can be
                // deleted. Path is still null if the failure came before it was built.
                if (path != null)
                {
                    FileHelper.DeleteFile(path);
                }
                return null;
            }
        }

        /// <summary>
        /// 运行安装包。没有通过数字签名验证的安装包被删除且不运行，返回 false
        /// </summary>
        public bool RunInstaller(string path)
        {
            // The signature is checked before anything runs, and a package that fails is deleted
            // rather than left on disk.
            if (!VerifyDigitalSignatureHelper.VerifyDigitalSignature(path))
            {
                LogHelper.WriteErrorLog("[UpdateSoftwareManager.RunInstaller]signature check failed, not run:" + path);
                FileHelper.DeleteFile(path);
                return false;
            }
            Process.Start(path);
            return true;
        }

        /// <summary>
        /// 推迟提醒：delay 之内的自动检查不再提醒非强制的新版本
        /// </summary>
        public void PostponeReminder(TimeSpan delay)
        {
            // Written in the "o" round-trip format with invariant culture, so GetRemindTime reads
            // back the same instant whatever the system locale.
            new IniFileHelper(FileHelper.SettingPath).IniWriteValue(RemindSection, RemindKey, DateTime.Now.Add(delay).ToString("o", CultureInfo.InvariantCulture));
        }

        private DateTime GetRemindTime()
        {
            DateTime remindTime;
            string value = new IniFileHelper(FileHelper.SettingPath).IniReadValue(RemindSection, RemindKey);
            // A value that does not parse gives DateTime.MinValue, which is earlier than any
            // current time, so reminders apply again.
            return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out remindTime) ? remindTime : DateTime.MinValue;
        }
    }
}
