using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CloudStub;
using SyreBex.Global;
using SyreBex.Service.Static;
using SyreBex.Utils;
using Xunit;

// Mono's runtime can crash (SIGSEGV in native code) when the first tests of several classes start at once,
// so the test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyreBex.Tests
{
    /// <summary>
    /// The replacement server of stubs/CloudServer, started once per test run on a free loopback port.
    /// Every service address of the program points at it. The program reads the addresses once, so the
    /// tests that call a service belong to the collection below, whose fixture starts the server first.
    /// </summary>
    public class TestCloudServer
    {
        public const string Collection = "CloudServer";

        public static readonly CloudServer Server = Start();

        /// <summary>
        /// The collection fixture: makes sure the server runs before the collection's first test.
        /// </summary>
        public TestCloudServer()
        {
            Assert.NotNull(Server);
        }

        private static CloudServer Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            // The address first: tests outside the collection may read the program's addresses meanwhile.
            ServerConfigHelper.OverrideAddress = "http://127.0.0.1:" + port;
            var server = new CloudServer();
            server.Start(port);
            if (SQLiteDBHelper.DataBasePath == null)
            {
                SQLiteDBHelper.DataBasePath = Path.GetTempFileName();
            }
            return server;
        }

        /// <summary>
        /// Signs a user in on the server and makes it the program's current user, as the login does:
        /// its tokens in ShareData.UserInfo, then a fresh access token through DataTimingCheck.
        /// </summary>
        public static Account SignIn(string code)
        {
            Account account = Server.State.SignIn(code);
            ShareData.UserInfo.UserId = code;
            ShareData.UserInfo.CountryCode = "CN";
            ShareData.UserInfo.AT = account.AccessToken;
            ShareData.UserInfo.RT = account.RefreshToken;
            Assert.True(DataTimingCheck.ATCheckAndUpdate(DateTime.MaxValue));
            return account;
        }
    }

    /// <summary>
    /// Tests that use the server and the program's shared state share the server started by this fixture.
    /// </summary>
    [CollectionDefinition(TestCloudServer.Collection)]
    public class CloudServerCollection : ICollectionFixture<TestCloudServer>
    {
    }
}
