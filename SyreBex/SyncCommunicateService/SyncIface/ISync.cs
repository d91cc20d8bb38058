/*
 * Declares the calls exchanged with the sync side. Most Push members take one string and return
 * nothing, so states such as offline, login or logout travel as strings rather than booleans. Only
 * a few members take bool flags or return a value.
 */
namespace SyncCommunicateService.SyncIface
{
  public interface ISync {
    void PushUserId(string userId);
    void PushAT(string accessToken);

    void PushIsOffline(string IsOffline);

    void PushATLost(string ATLost);

    void PushIsOnline(string IsOnline);

    void PushIllegalFilename(string IllegalFilename);

    void PushSpaceNotEnough(string SpaceNotEnough);

    void PushIllegalFileModified(string IllegalFileModified);

    void PushIsLogout(string IsLogout);

    void PushIsQuit(string IsQuit);

    void PushSpaceReleased(string SpaceReleased);

    void PushIsLogin(string IsLogin);

    void PushIsSwitchOpen(string IsSwitchOpen);

    void PushIsSwitchClosed(string IsSwitchClosed);

    void PushSyncCompleted(string SyncCompleted);

    /// <summary>
    /// PushMessage takes an Id rather than a state value.
    /// </summary>
    void PushMessage(string Id);

    void PushSyncRoot(string SyncRoot);

    void PushModifiedSyncRoot(string ModifiedSyncRoot);

    void PushModifiedRootSucceed(string ModifiedRootSucceed);

    void MainToCloudSyncReserved(string pushInfo);

    void CloudSyncToMainReserved(string pushcallback);

    /// <summary>
    /// GetFileState and SendFilePaths are the only members that return an int, and SendFilePaths
    /// receives all its paths in one string.
    /// </summary>
    int GetFileState(string filepath);

    int SendFilePaths(string filePaths);

    /// <summary>
    /// These calls and PushLogSwitch pass bool flags, unlike the string-typed status pushes above.
    /// </summary>
    void CSharpCallCppSyncStatue(bool syncStatue);

    void CppCallCSharpSyncComplete(bool syncComplete);

    void CppCallCSharpUploadTask(bool isHasUploadTask);

    void CppCallCSharpDownloadTask(bool isHasUploadTask);

    /// <summary>
    /// CSharpCallCppLogout is the only member that returns a bool.
    /// </summary>
    bool CSharpCallCppLogout();

    void PushDeviceToken(string deviceToken);

    void PushLogSwitch(bool isLogSwitchOn);

    void PushOMChanged(string OMConfigData);


  }
}
