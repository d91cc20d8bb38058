/*
 * Backs a problem-feedback window by holding the bound description, contact text, frequency flags,
 * picture list and log-upload choice, and turning its commands into calls to the feedback
 * services. The add-picture and cancel commands only raise events, so the window does the actual
 * work. Commit runs on a worker task while a waiting window is shown. If log upload is chosen,
 * local diagnostic folders are first packed into a zip, an upload domain and URL are fetched, the
 * zip is sent and a success notice is posted. Pictures are then uploaded one by one for attachment
 * ids, and a final request carries the cleaned text, those ids and, if the log chain finished, the
 * zip reference.
 */
using System;
using System.IO;
using System.Web;
using System.Windows;
using Newtonsoft.Json;
using System.Threading.Tasks;
using SyreBex.Utils;
using SyreBex.Common;
using SyreBex.Common.Mvvm;
using SyreBex.Global;
using SyreBex.Model;
using SyreBex.Service;
using SyreBex.Utils.Helpers;
using SyreBex.Common.Helpers;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using SyreBex.Common.Enum;
using SyreBex.Service.FeedBackLogRequest;

namespace SyreBex.ViewModel
{
    /// <summary>
    /// Every property raises its change notification with a literal name string, so renaming a
    /// property also means changing that string.
    /// </summary>
    public class ProblemFeedbackWindowViewModel : BindableBase
    {
        #region private
        private int _problemFeedbackCount;
        private string _warningNotice = "";
        /// <summary>
        /// Starts empty; the commit path also checks for null, so assigning null through the setter
        /// just means no attachments are sent.
        /// </summary>
        private List<FileSimpleInfo> _lstPicturePath = new List<FileSimpleInfo>();
        private string _questionDescription = "";
        private string _questionContactInformation = "";
        private bool _isUploadFeedbackLog;
        /// <summary>
        /// The four frequency flags are independent bools; GetFrequency uses only the first set one
        /// it finds, so if several are true the others are ignored.
        /// </summary>
        private bool _frequencyRarely;
        private bool _frequencyOnce;
        private bool _frequencyMultipleTimes;
        private bool _frequencyAlways;
        /// <summary>
        /// Guards against repeated commits: it is cleared when a commit starts and set back only on
        /// the failure paths, so after a successful submit every further commit on this instance
        /// returns at once.
        /// </summary>
        private bool canUseProblemFeedBack = true;
        #endregion


        #region constructure
        /// <summary>
        /// Binds the three commands to private handlers; the command properties have public
        /// setters, so replacing one bypasses these handlers.
        /// </summary>
        public ProblemFeedbackWindowViewModel()
        {
            AddPicCommand = new RelayCommand(AddPic);
            CommitFeedBackCommand = new RelayCommand(CommitFeedBack);
            CancelFeedBackCommand = new RelayCommand(CancelFeedBack);
        }

        #endregion

        #region delegate
        /// <summary>
        /// <para>当窗口请求ViewModel类中的ShowOperatingWindow方法时，如果该类中实现了该方法，则执行</para>
        /// </summary>
        public event Action ShowOperatingWindowAction;

        /// <summary>
        /// Raised when the final feedback request does not answer code "200" or when an exception
        /// escapes the commit work; it fires from inside Task.Run, so it runs on a pool thread.
        /// </summary>
        public event Action ProblemFeedbackErrorAction;

        /// <summary>
        /// Carries the outcome as a literal string: "Cancel" from the cancel command and "Success"
        /// after a 200 answer, so handlers must compare against these exact texts.
        /// </summary>
        public event Action<string> CommitProblemFeedbackAction;

        /// <summary>
        /// Raised by the add-picture command; choosing files and filling LstPicturePath is left to
        /// the subscriber.
        /// </summary>
        public event Action AddPicAction;

        #endregion

        #region property
        /// <summary>
        /// 问题反馈次数
        /// </summary>
        public int ProblemFeedbackCount
        {
            get { return _problemFeedbackCount; }
            set
            {
                this._problemFeedbackCount = value;
                this.OnPropertyChanged("ProblemFeedbackCount");
            }
        }



        public string WarningNotice
        {
            get
            {
                return _warningNotice;
            }
            set
            {
                _warningNotice = value;
                OnPropertyChanged("WarningNotice");
            }
        }

        /// <summary>
        /// Only replacing the whole list raises a change notification; adding items to the current
        /// list does not.
        /// </summary>
        public List<FileSimpleInfo> LstPicturePath
        {
            get
            {
                return _lstPicturePath;
            }
            set
            {
                _lstPicturePath = value;
                OnPropertyChanged("LstPicturePath");
            }
        }

        public string QuestionDescription
        {
            get
            {
                return _questionDescription;
            }
            set
            {
                _questionDescription = value;
                OnPropertyChanged("QuestionDescription");
            }
        }

        public string QuestionContactInformation
        {
            get
            {
                return _questionContactInformation;
            }
            set
            {
                _questionContactInformation = value;
                OnPropertyChanged("QuestionContactInformation");
            }
        }

        /// <summary>
        /// Read on the worker task at commit time; when false, the whole zip-and-upload chain is
        /// skipped and the feedback is sent without a log reference.
        /// </summary>
        public bool IsUploadFeedbackLog
        {
            get
            {
                return _isUploadFeedbackLog;
            }
            set
            {
                _isUploadFeedbackLog = value;
                OnPropertyChanged("IsUploadFeedbackLog");
            }
        }



        public bool FrequencyRarely
        {
            get
            {
                return _frequencyRarely;
            }
            set
            {
                _frequencyRarely = value;
                OnPropertyChanged("FrequencyRarely");
            }
        }

        public bool FrequencyOnce
        {
            get
            {
                return _frequencyOnce;
            }
            set
            {
                _frequencyOnce = value;
                OnPropertyChanged("FrequencyOnce");
            }
        }

        public bool FrequencyMultipleTimes
        {
            get
            {
                return _frequencyMultipleTimes;
            }
            set
            {
                _frequencyMultipleTimes = value;
                OnPropertyChanged("FrequencyMultipleTimes");
            }
        }

        public bool FrequencyAlways
        {
            get
            {
                return _frequencyAlways;
            }
            set
            {
                _frequencyAlways = value;
                OnPropertyChanged("FrequencyAlways");
            }
        }

        #endregion

        #region command
        /// <summary>
        /// <para>添加图片</para>
        /// </summary>
        public RelayCommand AddPicCommand { get; set; }

        /// <summary>
        /// <para>提交反馈命令</para>
        /// </summary>
        public RelayCommand CommitFeedBackCommand { get; set; }

        /// <summary>
        /// <para>取消反馈命令</para>
        /// </summary>
        public RelayCommand CancelFeedBackCommand { get; set; }
        #endregion



        private void AddPic()
        {
            if (AddPicAction != null)
            {
                AddPicAction();
            }
        }

        /// <summary>
        /// Reuses the commit event with "Cancel" instead of a separate event, and leaves the commit
        /// gate unchanged.
        /// </summary>
        private void CancelFeedBack()
        {
            if(CommitProblemFeedbackAction != null)
            {
                CommitProblemFeedbackAction("Cancel");
            }
        }

        /// <summary>
        /// 获取问题使用频率
        /// </summary>
        private string GetFrequency()
        {
            try
            {

                // Maps each flag to a resource key; the first true flag met while enumerating
                // picks its localized label, returned with a trailing colon, so a label "Once"
                // becomes "Once:" and is prefixed to the question text.
                Dictionary<String, bool> dicRadioButton = new Dictionary<string, bool>();
                dicRadioButton.Add("ProblemFeedbackWindowRadioFrequencyRarely", FrequencyRarely);
                dicRadioButton.Add("ProblemFeedbackWindowRadioFrequencyOnce", FrequencyOnce);
                dicRadioButton.Add("ProblemFeedbackWindowRadioFrequencyMultipleTimes", FrequencyMultipleTimes);
                dicRadioButton.Add("ProblemFeedbackWindowRadioFrequencyAlways", FrequencyAlways);

                foreach (KeyValuePair<String, bool> item in dicRadioButton)
                {
                    if (item.Value)
                    {
                        // FindResource throws when the key is missing, and the catch below turns
                        // that into an empty prefix; a non-string resource gives null, which still
                        // yields ":".
                        string strRadio = Application.Current.FindResource(item.Key) as string;
                        return strRadio + ":";
                    }
                }

                // No flag set gives an empty prefix, so only the cleaned description is sent.
                return "";
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex.Message);
                return "";
            }

        }

        /// <summary>
        /// 提交反馈
        /// </summary>
        private async void CommitFeedBack()
        {

            // A second click while a commit is running, or after a successful one, is dropped
            // here.
            if (!canUseProblemFeedBack)
            {
                return;
            }
            canUseProblemFeedBack = false;
            string strResponse = "";
            // Both stay null unless the matching step of the log chain runs; the feedback request
            // later checks uploadLogSuccess to decide whether to reference the zip.
            UploadLogSuccess uploadLogSuccess = null;//上传日志成功la返回的结果
            GetUploadInfo getUploadInfoJson = null;//上传URL中的结果

            // Created empty before any request because it is passed into the domain request; its
            // name and path are filled in only after that call.
            FileSimpleInfo logZipInfo = new FileSimpleInfo();
            if (AppManager.Instance.App != null)
            {
                // Opened on the caller's thread before the work moves to the pool; the finally
                // block below closes it on every path.
                AppManager.Instance.App.OpenWaitingWindow(Application.Current.FindResource("Dialog_Title_Operating") as string);
            }
            // The method is async void, so callers cannot await it; all errors are handled inside
            // the lambda.
            await Task.Run(() =>
            {
                try
                {
                    LogHelper.WriteBeginTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, "CommitFeedBackLogPart", "CommitFeedBackLogPart:Start");
                    #region FeedBackLog

                    if (IsUploadFeedbackLog)
                    {
                        ////将解压压缩包和，上传到web server
                        try
                        {
                            // Clears a leftover zip from an earlier run before building a new one.
                            if (File.Exists(FileHelper.UserLocalPath + "\\logFeedback.zip"))
                            {
                                FileHelper.DeleteFile(FileHelper.UserLocalPath + "logFeedback.zip");
                            }


                            // Network and registry details are written into a text file inside the
                            // staging folder, so they end up in the zip.
                            string catchFile = FileHelper.UserLocalPath + "logFeedback\\CatchLog\\catchlog.txt";
                            if (!Directory.Exists(FileHelper.UserLocalPath + "logFeedback\\CatchLog\\"))
                            {
                                Directory.CreateDirectory(FileHelper.UserLocalPath + "logFeedback\\CatchLog\\");
                            }
                            string hostsInfo = "";
                            // The four service addresses are joined with semicolons into one
                            // string for the grabber; hostsInfo is passed empty.
                            string serverUrl = InterfaceDescription.GRSBakUrl + ";" + InterfaceDescription.PortalUrl + ";" + InterfaceDescription.SyncServerUrl + ";" + InterfaceDescription.BasicUrl;
                            //抓取网络信息，注册表信息
                            GrabInformationHandle.GrabAllInformation(catchFile, hostsInfo, serverUrl);


                            //获取夹目录下的附带的文件
                            string pathGuid = "{e470b3a3-6eae-498a-9086-d190ad3732ab}";

                            // The install-log folder lives under TEMP, named by the fixed
                            // identifier above; like each source below it is copied only if it
                            // exists.
                            string userInstallLogPath = Environment.GetEnvironmentVariable("TEMP") + Path.DirectorySeparatorChar + pathGuid;
                            if (Directory.Exists(userInstallLogPath))
                            {
                                ZipHelper.CopyDir(userInstallLogPath, FileHelper.UserLocalPath + "logFeedback\\InstallLog");
                            }

                            if (Directory.Exists(FileHelper.AppDataPath + Path.DirectorySeparatorChar + "CrashDumps"))
                            {
                                ZipHelper.CopyDir(FileHelper.AppDataPath + Path.DirectorySeparatorChar + "CrashDumps", FileHelper.UserLocalPath + "logFeedback\\CrashDumps");
                            }
                            if (Directory.Exists(FileHelper.UserLocalPath + "log"))
                            {
                                ZipHelper.CopyDir(FileHelper.UserLocalPath + "log", FileHelper.UserLocalPath + "logFeedback\\log");
                            }
                            if (Directory.Exists(FileHelper.UserLocalPath + "GalvorioDriveLog"))
                            {
                                ZipHelper.CopyDir(FileHelper.UserLocalPath + "GalvorioDriveLog", FileHelper.UserLocalPath + "logFeedback\\GalvorioDriveLog");
                            }
                            // The staging folder is zipped and then deleted, so the next commit
                            // starts from an empty folder.
                            ZipHelper.CreateZip(FileHelper.UserLocalPath + "logFeedback", FileHelper.UserLocalPath + "logFeedback.zip");
                            FileHelper.DeleteFolderAndFiles(FileHelper.UserLocalPath + "logFeedback");
                            LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, "RebuildLogFeedback.zip");


                            // First step of the chain asks for an upload domain and access token;
                            // a failed call or null result throws on the next line into the inner
                            // catch, skipping the rest of the log upload but not the feedback
                            // itself.
                            GetUploadserverDomain uploadServerDomainJson = JsonConvert.DeserializeObject<GetUploadserverDomain>(new FeedBackLogRequest(InterfaceDescription.FeedBackLogUrl + InterfaceDescription.FeedBackLogGetServerDomain + "?appID=" + ShareData.PcclientProperties.FeedBackLogServerAppid, "", FeedBackLogRequestType.FeedBackLogRequestEnum.getServerDomain, getUploadInfoJson, logZipInfo).GetResponse());
                            LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, uploadServerDomainJson.serverDomain);

                            // Set only now, on the same object the upload-info, upload and success
                            // requests all use.
                            logZipInfo.fileName = "logFeedback.zip";
                            logZipInfo.filePath = FileHelper.UserLocalPath + "logFeedback.zip";

                            // Second step uses the domain and token from the first to ask for
                            // upload details for the zip.
                            FeedBackLogRequest uploadInfoRequest = new FeedBackLogRequest("https://" + uploadServerDomainJson.serverDomain + InterfaceDescription.FeedBackLogGetUploadInfo + "?appID=" + ShareData.PcclientProperties.FeedBackLogServerAppid, uploadServerDomainJson.accessToken, FeedBackLogRequestType.FeedBackLogRequestEnum.getUploadInfo, getUploadInfoJson, logZipInfo);
                            uploadInfoRequest.fileSimpleInfo = logZipInfo;
                            getUploadInfoJson = JsonConvert.DeserializeObject<GetUploadInfo>(uploadInfoRequest.GetResponse());
                            // Only the first entry of uploadInfoList is used; an empty list throws
                            // into the inner catch.
                            string uploadServerUrl = getUploadInfoJson.uploadInfoList[0].uploadUrl;
                            LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, uploadServerUrl);
                            //上传文件
                            string uploadResponse = new FeedBackUploadLogRequest(uploadServerUrl, getUploadInfoJson, logZipInfo, "obs.storage.example").GetResponse();
                            LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, uploadResponse);
                            // Only an exact "OK" answer moves on to the success notice; any other
                            // text leaves uploadLogSuccess null.
                            if (uploadResponse == "OK")
                            {
                                //上传文件成功的信息 ----此处不判断成功与否，以免对异常寻找造成困扰
                                FeedBackLogRequest uploadSuccess = new FeedBackLogRequest("https://" + uploadServerDomainJson.serverDomain + InterfaceDescription.FeedBackLogUploadSuccessInfo + "?appID=" + ShareData.PcclientProperties.FeedBackLogServerAppid, uploadServerDomainJson.accessToken, FeedBackLogRequestType.FeedBackLogRequestEnum.uploadSuccess, getUploadInfoJson, logZipInfo);

                                // Third step posts the success notice; its reason field decides
                                // below whether the zip is referenced.
                                uploadLogSuccess = JsonConvert.DeserializeObject<UploadLogSuccess>(uploadSuccess.GetResponse());
                                LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, uploadLogSuccess.reason);
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failure anywhere in the log chain is only logged; the picture
                            // uploads and the feedback request below still run.
                            LogHelper.WriteErrorLog(ex.Message);
                        }
                    }
                    LogHelper.WriteEndTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, "CommitFeedBackLogPart", "CommitFeedBackLogPart:End");
                    #endregion

                    LogHelper.WriteBeginTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, "CommitFeedBack", "CommitFeedBack:Start");
                    List<string> lstAnnexIds = new List<string>();
                    #region 附件
                    if ((LstPicturePath != null) && (LstPicturePath.Count > 0))
                    {

                        LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, "FeedBackGetAttachIdCount", LstPicturePath.Count.ToString());
                        // Each picture is its own request; one whose answer is empty, unparsable
                        // or not code "200" is skipped, so the id list can be shorter than the
                        // picture list.
                        foreach (FileSimpleInfo item in LstPicturePath)
                        {
                            FeedBackAnnexRequest annexRequest = new FeedBackAnnexRequest(InterfaceDescription.FeedBackAnnexUrl);
                            annexRequest.IsAnnex = true;
                            annexRequest.fileSimpleInfo = item;
                            // strResponse is shared with the final request below, which overwrites
                            // it.
                            strResponse = annexRequest.GetResponse();

                            if (!string.IsNullOrEmpty(strResponse))
                            {
                                try
                                {
                                    ProblemAnnexFeedbackModel res = JsonConvert.DeserializeObject<ProblemAnnexFeedbackModel>(strResponse);
                                    if ((res.responseCode != null) && res.responseCode.Equals("200"))
                                    {
                                        lstAnnexIds.Add(res.responseData.attachId);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogHelper.WriteErrorLog(ex.Message);
                                }
                            }
                        }
                    }

                    #endregion

                    #region 反馈内容
                    FeedBackAnnexRequest feedbackRequest = new FeedBackAnnexRequest(InterfaceDescription.FeedBackWithAnnexUrl);
                    feedbackRequest.IsAnnex = false;
                    // The log zip is referenced only when the whole chain finished: the upload
                    // answered exactly "OK" and the success notice returned reason "success". Any
                    // earlier failure leaves uploadLogSuccess null, so nothing is attached.
                    if (uploadLogSuccess != null && uploadLogSuccess.reason == "success")
                    {
                        feedbackRequest.logPath = logZipInfo.fileName;
                        // Uses the same first upload URL the zip was sent to.
                        LogZipBean logZip = new LogZipBean() { filename = logZipInfo.fileName, url = getUploadInfoJson.uploadInfoList[0].uploadUrl };
                        feedbackRequest.uploadUrls.Add(logZip);
                    }


                    feedbackRequest.ModelCode = OSHelper.GetOSVersion();
                    // A missing CountryCode resource makes the indexer return null, and ToString
                    // then throws into the outer catch, which reports an error.
                    feedbackRequest.CountryCode = System.Windows.Application.Current.Resources["CountryCode"].ToString();
                    // Strips each listed character, so "Crash (again) & <bad>" becomes "Crash
                    // again  bad" with two spaces; a null description would make Replace throw
                    // into the outer catch.
                    Regex forbiddenChars = new System.Text.RegularExpressions.Regex("[&<>\"'()]");//不能存在自负，会和反馈的题目叠加一起
                    string quesString = forbiddenChars.Replace(QuestionDescription, "");
                    // For example, with FrequencyOnce set and the label "Once", the question
                    // becomes "Once:" followed by the cleaned description.
                    feedbackRequest.Question = GetFrequency() + quesString;

                    // The contact text goes through the same character filter as the description.
                    feedbackRequest.QusetionContactInformation = forbiddenChars.Replace(QuestionContactInformation, "");
                    feedbackRequest.attendId = lstAnnexIds;

                    strResponse = feedbackRequest.GetResponse();

                    ProblemNewFeedbackModel problemFeedbackResponse = JsonConvert.DeserializeObject<ProblemNewFeedbackModel>(strResponse);
                    // A null parse result fails this check and takes the error path; a null
                    // responseCode would throw and reach the outer catch, which also reports an
                    // error.
                    if ((problemFeedbackResponse != null) && problemFeedbackResponse.responseCode.Equals("200"))
                    {
                        if (CommitProblemFeedbackAction != null)
                        {
                            CommitProblemFeedbackAction("Success");
                        }
                        LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, "CommitFeedBack", "CommitFeedBack:Success");
                    }
                    else
                    {
                        if (ProblemFeedbackErrorAction != null)
                        {
                            ProblemFeedbackErrorAction();
                        }
                        LogHelper.WriteTraceLog(ModuleType.Feedback, UpLogType.ProblemFeedbackCommit, GetType().Name, "CommitFeedBack", "CommitFeedBack:Fail");
                        // Reopened only on failure, so the user can retry after an error response.
                        canUseProblemFeedBack = true;
                    }

                    #endregion
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex.Message);
                    // Reports any unhandled error to the BI log as well as the error log, then
                    // raises the error event and reopens the gate.
                    BiLogManager.Instance.OperateLog(UpLogType.ProblemFeedbackCommit, ex.Message);
                    #region 失败返回
                    if (ProblemFeedbackErrorAction != null)
                    {
                        ProblemFeedbackErrorAction();
                    }
                    canUseProblemFeedBack = true;
                    #endregion
                }
                finally
                {
                    // Runs on every path, so the waiting window opened before the task is closed
                    // even after an exception.
                    if (AppManager.Instance.App != null)
                    {
                        AppManager.Instance.App.CloseWaitingWindow();
                    }
                    //无论发送是否成功，都要清除更新文件
                    if (File.Exists(FileHelper.UserLocalPath + "\\logFeedback.zip"))
                    {
                        FileHelper.DeleteFile(FileHelper.UserLocalPath + "logFeedback.zip");
                    }
                }
            });

        }
    }
}
