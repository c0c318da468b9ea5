/*
 * Tests run the back end's server from a fixture on loopback, with a users file holding two
 * accounts: a developer with an Unrestricted tier, and an account that needs an SMS code. The
 * server is reached through the SDK's NetworkManager and UploadBundle calls. xUnit makes a new
 * instance for each test, so each test gets its own temp folder and server from the constructor,
 * and Dispose stops that server. Replies arrive by callback, and Call pumps the host's pending
 * main-thread work until a reply comes. The tests cover password sign-in, two-factor sign-in with
 * a temporary token, and an upload whose record is written first and confirmed only after its file
 * has arrived.
 */
using System;
using System.IO;
using System.Threading;
using ApiServer;
using Newtonsoft.Json.Linq;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Common.Response;
using RaldaVio.SDK;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Controllers.Behaviours;
using RaldaVio.SDK.Managers;
using RaldaVio.User;
using RaldaVio.User.Authentication;
using RaldaVio.User.Helpers;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    // The back end's stand-in on a free loopback port, reached through 003's NetworkManager and UploadBundle.
    public class ApiServerTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder is made for each test instance, so no test sees another's users file
        /// or store.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        readonly Server server;
        readonly string address;

        public ApiServerTests()
        {
            var users = Path.Combine(dir, "users.json");
            // The code and tier given here are what the tests below expect back from the server.
            File.WriteAllText(users, "[{ \"Name\": \"maker\", \"Password\": \"right\", \"Tier\": \"Unrestricted\", \"Developer\": true }," +
                "{ \"Name\": \"guarded\", \"Password\": \"right\", \"TwoFactor\": \"SMS\", \"Code\": \"428913\", \"Phone\": \"+15550104477\" }]");
            // The fixture picks the port and returns it, and every request URL below is built on
            // this address.
            server = Fixtures.StartServer(users, Path.Combine(dir, "store"), out var port);
            address = "http://127.0.0.1:" + port;
        }

        public void Dispose() => server.Stop();

        // Callbacks of UnityWebRequest come on the host's frames, so the frames are pumped while waiting.
        static ResponseObject Call(Action<Action<ResponseObject>> send)
        {
            ResponseObject reply = null;
            send(r => reply = r);
            // The wait ends when the callback sets reply or after 20 seconds. On timeout, null is
            // returned.
            for (var until = DateTime.Now.AddSeconds(20); reply == null && DateTime.Now < until; Thread.Sleep(5))
                MainThread.RunPending();
            return reply;
        }

        ResponseObject SignIn(string name, string password) =>
            Call(done => NetworkManager.TryLogin(address + "/api/login", done, new LoginModel(name, password)));

        [Fact]
        public void SignInTakesOnlyTheRightPassword()
        {
            // The developer flag comes from the users file, while the tier and expiry are read
            // from the returned token itself.
            var user = SignIn("maker", "right").LoadAs<SDKUserDTO>();
            Assert.True(user.Developer);
            Assert.Equal(CSharpTierType.Unrestricted, TokenHelper.GetCSharpTier(user.Token));
            Assert.False(TokenHelper.IsExpiredToken(user.Token));

            // A wrong password gives an ERROR reply whose Error carries HTTP status 401.
            var wrong = SignIn("maker", "wrong");
            Assert.Equal(ResponseStatus.ERROR, wrong.Status);
            Assert.Equal(401, wrong.Error.Status);
        }

        [Fact]
        public void TwoFactorAccountSignsInWithItsCode()
        {
            // For an account with TwoFactor set, the first sign-in gives a TwoFactorDTO with a
            // temporary token instead of a user, and the code is then asked for with that token.
            var first = SignIn("guarded", "right").LoadAs<TwoFactorDTO>();
            Assert.True(first.IsSMSEnabled);
            Assert.Equal(ResponseStatus.SUCCESS, Call(done => NetworkManager.SendMessageTwoFA(address + "/api/Login/SendMessageTwoFactor", done,
                new TwoFactorTokenModel { TemporaryToken = first.Token })).Status);

            // Both code attempts reuse the same temporary token, so the refusal of the wrong code
            // does not stop the right one from succeeding afterwards.
            ResponseObject Second(string code) => Call(done => NetworkManager.TryLoginTwoFA(address + "/api/Login/SignInWithTwoFactor", done,
                new TwoFactorLoginModel { Type = TwoFactorType.SMS, TemporaryToken = first.Token, Code = code }));
            Assert.Equal(ResponseStatus.ERROR, Second("000000").Status);
            var user = Second("428913").LoadAs<SDKUserDTO>();
            Assert.Equal("guarded", TokenHelper.GetDecodedToken(user.Token).unique_name);
            // The temporary token opens nothing else.
            Assert.Equal(ResponseStatus.ERROR, Call(done => NetworkManager.TryLoginByToken(address + "/api/login/signin-by-token", done, first.Token)).Status);
        }

        [Fact]
        public void UploadedDataIsStoredAndConfirmedOnceTheFileArrived()
        {
            // The temp folder is opened as the host's project, and the environment variable is set
            // so the upload calls reach this server; it is cleared in finally, even if an
            // assertion fails.
            EditorHost.Host.OpenProject(dir);
            Environment.SetEnvironmentVariable("RALDAVIO_SERVER", address);
            try
            {
                var token = SignIn("maker", "right").LoadAs<SDKUserDTO>().Token;
                // The static upload type and DTO are set before UploadDataToServer. The record's
                // Dto.Name checked below shows that the info's ModelName ended up in the stored
                // DTO.
                DataController.UploadBundleType = CategoryType.Worlds;
                DataController.SetUploadBundleDTO(new WorldDTO { Category = CategoryType.Worlds });
                var info = new UploadingInfoStructure { ModelName = "Harbour", PreviewPictureRelativeData = new byte[] { 1, 2, 3 } };
                // The reply's Data is the URL used later both for sending the file and for
                // confirming the upload.
                var url = Call(done => UploadBundle.UploadDataToServer(info, token, null, done)).Data;
                // In a fresh store the first upload lands in folder 1, with record.json holding
                // the DTO and status and image holding the preview bytes.
                var record = Path.Combine(dir, "store", "uploads", "1", "record.json");
                Assert.Equal("Harbour", (string)JObject.Parse(File.ReadAllText(record))["Dto"]["Name"]);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(dir, "store", "uploads", "1", "image")));

                // Confirmed before the file came: refused.
                Assert.Equal(409, Call(done => UploadBundle.ConfirmUploadCdn(url, true, token, done)).Error.Status);
                // Once the 409 refusal is seen, the bundle is written and sent to the same URL,
                // and only then does confirmation succeed.
                var bundle = Path.Combine(dir, "bundle");
                File.WriteAllBytes(bundle, new byte[] { 9, 8, 7 });
                Assert.Equal(ResponseStatus.SUCCESS, Call(done => UploadBundle.UploadFileToCDN(url, bundle, null, done)).Status);
                Assert.Equal(ResponseStatus.SUCCESS, Call(done => UploadBundle.ConfirmUploadCdn(url, true, token, done)).Status);
                // After a successful confirmation the record's Status reads 1.
                Assert.Equal(1, (int)JObject.Parse(File.ReadAllText(record))["Status"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("RALDAVIO_SERVER", null);
            }
        }
    }
}
