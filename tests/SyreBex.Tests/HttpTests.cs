/*
 * Runs the program's HTTP clients against the CloudStub server provided by TestCloudServer. Each
 * test signs in an account and then checks what the server recorded in Server.State. Log pushes
 * happen in the background, so WaitFor polls until the expected batch appears. CheckNetHelper
 * holds network status that every request shares, so tests that mark a link lost set it back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStub;
using Newtonsoft.Json.Linq;
using SyreBex.Common.Enum;
using SyreBex.Global;
using SyreBex.Service;
using SyreBex.Service.OperationLog;
using SyreBex.Service.Static;
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using Xunit;

namespace SyreBex.Tests
{
    [Collection(TestCloudServer.Collection)]
    public class HttpTests
    {
        private static CloudServer Server
        {
            // Shorthand for the collection's shared server.
            get { return TestCloudServer.Server; }
        }

        [Fact]
        public async Task AgreementsAreQueriedAndSignedThroughAgreementInterface()
        {
            Account account = TestCloudServer.SignIn("agreement-user");

            // The status code before signing is "107", and it becomes "108" once signed, as
            // checked at the end.
            JObject before = AgreementInterface.Instance().CheckSignStatus(ShareData.UserInfo.AT, "CN");
            Assert.Equal("107", (string)before["code"]);

            // The services listed in the status reply are passed back unchanged to be signed.
            JObject signed = await AgreementInterface.Instance().SignAgreement(ShareData.UserInfo.AT, (string)before["services"], "CN", "zh-cn", true);
            Assert.Equal("0", (string)signed["errorCode"]);
            // Every agreement version the server offers must now be recorded on the account. Both
            // sides are sorted by key because dictionary order is not fixed.
            Assert.Equal(Server.State.AgreementVersions.OrderBy(a => a.Key), account.SignedAgreements.OrderBy(a => a.Key));

            Assert.Equal("108", (string)AgreementInterface.Instance().CheckSignStatus(ShareData.UserInfo.AT, "CN")["code"]);
        }

        [Fact]
        public void AgreementQueryWithARefusedTokenReportsTheServerError()
        {
            JObject status = AgreementInterface.Instance().CheckSignStatus("at-never-issued", "CN");

            // The server's error comes back as code and msg in the JObject, not as an exception.
            Assert.Equal("401", (string)status["code"]);
            Assert.Equal("access token invalid", (string)status["msg"]);
        }

        [Fact]
        public async Task OperationLogsArePushedAndFoundOnTheServerAsSent()
        {
            TestCloudServer.SignIn("log-user");

            // The extend pairs are serialised to JSON, so ("num", 3) becomes {"num":3} in the
            // pushed log.
            OperationLogManger.Instance.OperateBisicLog(OperateBisicEventType.Settings, OperateType.Click, 1,
                OperationLogManger.GetExtend(new KeyValuePair<string, object>("num", 3)), 0, OprTypeDelayedFlag.Immediate);

            // Other tests push logs too, so batches are filtered by this user, and the newest
            // match is taken.
            LogBatch batch = await WaitFor(() => Server.State.GetLogBatches().LastOrDefault(b => b.Events.Any(e => (string)e["UserId"] == "log-user")));
            JToken log = Assert.Single(batch.Events, e => (string)e["UserId"] == "log-user");
            Assert.Equal("hmshioperqrt", batch.ServiceId);
            // The Request-Id header must carry the same id the batch was stored under.
            Assert.Equal(batch.RequestId, (string)batch.Header["Request-Id"]);
            Assert.Equal("hmshioperqrt", (string)batch.Header["serviceid"]);
            Assert.Equal("Settings", (string)log["Action"]);
            Assert.Equal("Click", (string)log["OprType"]);
            Assert.Equal("1", (string)log["Code"]);
            Assert.Equal("{\"num\":3}", (string)log["Extend"]);
            Assert.Equal("Home", (string)log["CurModule"]);
            Assert.Equal("Setting", (string)log["NextModule"]);

            // Once the server has it, the log leaves the local table.
            await WaitFor(() => SQLiteDBHelper.Instance.ExecuteDataTable("SELECT Id FROM UserLog WHERE IsMaintenanceLog = 0").Rows.Count == 0 ? batch : null);
        }

        [Fact]
        public async Task BiLogsAreCollectedAndPushedByBiLogHelper()
        {
            TestCloudServer.SignIn("bi-user");

            BiLogManager.Instance.OperateLog(UpLogType.UpdataLog, new Dictionary<string, object> { { "step", "check" } });

            // The timer may already run at its long period, started by an earlier test: check as its tick does.
            LogBatch batch = await WaitFor(() =>
            {
                // Calling CheckBiLogs on each poll pushes the logs without waiting for the timer.
                BiLogHelper.Instance.CheckBiLogs();
                return Server.State.GetLogBatches().LastOrDefault(b => b.Events.Any(e => (string)e["UserId"] == "bi-user"));
            });
            Assert.Equal("hmshimaintqrt", batch.ServiceId);
            JObject log = (JObject)Assert.Single(batch.Events, e => (string)e["UserId"] == "bi-user");
            Assert.Equal("UpdataLog", (string)log["Action"]);
            // StartsWith allows more text after the given JSON.
            Assert.StartsWith("{\"step\":\"check\"}", (string)log["Extend"]);
            // The local-only IsMaintenanceLog column must not be sent.
            Assert.False(log.ContainsKey("IsMaintenanceLog"));
        }

        [Fact]
        public void OmConfigIsFetchedThroughOMCloudConfigRequest()
        {
            TestCloudServer.SignIn("config-user");
            // The config is stored on the server as a JSON string under the client's key.
            Server.State.OmConfigs[InterfaceDescription.HiCloudPCServerKey] = "{\"PushLogSize\":50,\"PingURLs\":\"a;b\"}";

            var config = new OMCloudConfigRequest(InterfaceDescription.ConfigBasicUrl, InterfaceDescription.HiCloudPCServerKey, 0)
                .GetCloudConfigResponse<Dictionary<string, object>>();

            // Json.NET reads JSON integers as long by default, hence 50L.
            Assert.Equal(50L, config["PushLogSize"]);
            Assert.Equal("a;b", config["PingURLs"]);
        }

        [Fact]
        public async Task AnExpiredTokenIsRefreshedThroughDataTimingCheck()
        {
            Account account = TestCloudServer.SignIn("space-user");
            account.UsedSpace = 1024;
            string expired = ShareData.UserInfo.AT;
            // The server now rejects the current access token, so the space query has to refresh
            // it first.
            Server.State.ExpireAccessToken("space-user");

            Assert.True(await DataTimingCheck.QuerySpaceAsync(true, true));

            Assert.NotEqual(expired, ShareData.UserInfo.AT);
            // The new token must resolve to the same account.
            Assert.Same(account, Server.State.FindByAccessToken(ShareData.UserInfo.AT));
            Assert.Equal(account.Quota, ShareData.AllSpace);
            Assert.Equal(1024, ShareData.UserSpaceFromServer.usedSpace);
        }

        [Fact]
        public void ARefusedRefreshTokenLosesTheTokenAndStopsRequests()
        {
            TestCloudServer.SignIn("lost-user");
            // The server never issued this refresh token, so the refresh is refused.
            ShareData.UserInfo.RT = "rt-never-issued";

            Assert.False(DataTimingCheck.ATCheckAndUpdate(DateTime.MaxValue));
            Assert.True(DataTimingCheck.ATLost);

            // The request count is taken before the config request. After ATLost, that request
            // must return null without reaching the server.
            int requests = Server.State.GetRequests().Count;
            Server.State.OmConfigs[InterfaceDescription.HiCloudPCServerKey] = "{}";
            Assert.Null(new OMCloudConfigRequest(InterfaceDescription.ConfigBasicUrl, InterfaceDescription.HiCloudPCServerKey, 0)
                .GetCloudConfigResponse<Dictionary<string, object>>());
            Assert.Equal(requests, Server.State.GetRequests().Count);
        }

        [Fact]
        public void WithoutNetworkLogsAreNotPushed()
        {
            TestCloudServer.SignIn("offline-user");
            string requestId;
            // Builds the payload and its request id, which is then looked for among the server's
            // batches.
            byte[] data = PushLogRequest.GetPostData(new[] { new Dictionary<string, object> { { "Action", "Offline" } } }, PushLogRequest.SERVICEID_OPERQRT, out requestId);

            // Both links to the service reported lost.
            CheckNetHelper.Instance.SetPushStatus(false);
            CheckNetHelper.Instance.SetHttpStatus(false);
            try
            {
                // With both links reported lost, GetResponse returns false at once.
                Assert.False(PushLogRequest.GetResponse(data, InterfaceDescription.hmshioperqrt, requestId));
            }
            finally
            {
                CheckNetHelper.Instance.SetPushStatus(true);
                CheckNetHelper.Instance.SetHttpStatus(true);
            }

            // Nothing under this request id reached the server.
            Assert.DoesNotContain(Server.State.GetLogBatches(), b => b.RequestId == requestId);
        }

        [Fact]
        public void ARequestLeftUnansweredMarksTheLinkLostUntilTheProbeIsAnswered()
        {
            TestCloudServer.SignIn("probe-user");
            // Answered: the HTTP link is up, and CheckNetUrl comes with the properties.
            GetPcclientProperties.GetProperties();
            // The push link down, as the push service reports it.
            CheckNetHelper.Instance.SetPushStatus(false);
            try
            {
                Assert.True(CheckNetHelper.Instance.OnlineStatus);
                int status;
                // No listener on loopback port 1, so this request fails. Its status output is not
                // used.
                PCHttpResponse.GetResponseString("nothing listens", System.Net.WebRequest.CreateHttp("http://127.0.0.1:1/"), "", out status);
                Assert.False(CheckNetHelper.Instance.OnlineStatus);
                // Offline, the next check sends the probe, which the server answers.
                Assert.True(CheckNetHelper.Instance.OnlineStatus);
                // The server's request log has an entry for the probe.
                Assert.Contains("GET /checknet", Server.State.GetRequests());
            }
            finally
            {
                CheckNetHelper.Instance.SetPushStatus(true);
            }
        }

        private static async Task<T> WaitFor<T>(Func<T> find) where T : class
        {
            // Polls every 100 ms and fails the test after 20 seconds. It returns the first
            // non-null result from find.
            Stopwatch watch = Stopwatch.StartNew();
            T found;
            while ((found = find()) == null)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out");
                await Task.Delay(100);
            }
            return found;
        }
    }
}
