/*
 * Checks standalone helpers without opening the editor: an AES file encryption round trip, dotted
 * version comparison, object serialization and the mapping of HTTP responses to response objects.
 * The encryption helpers report through callbacks, so each step blocks on an event with a
 * ten-second cap. The response conversions return tasks, which are read with Result.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using RaldaVio.Common;
using RaldaVio.Common.Response;
using RaldaVio.Helpers;
using RaldaVio.Helpers.Cryptography;
using RaldaVio.User;
using Xunit;

namespace RaldaVio.Tests
{
    public class BaseTests
    {
        [Fact]
        public void UploadEncryptionRoundTrip()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            var source = Path.Combine(dir, "bundle");
            var encrypted = Path.Combine(dir, "bundle.enc");
            // Each byte is i*7+1 truncated to a byte; for example i=37 gives 260, which becomes 4.
            // Since 7 is odd the pattern repeats every 256 bytes with no runs.
            var data = Enumerable.Range(0, 4096).Select(i => (byte)(i * 7 + 1)).ToArray();
            File.WriteAllBytes(source, data);
            // Both directions build their transform from the same hashed key, which is what lets
            // the decrypted bytes match.
            var key = HashHelper.GetHashString("upload-token");

            using (var done = new ManualResetEventSlim())
            {
                // Success and failure callbacks both set the event. A failed encryption therefore
                // ends the wait early instead of timing out, and shows up in the asserts that
                // follow.
                new AESHelper().EncryptFile(encrypted, source, new AESCryptoTransform(key), path => done.Set(), e => done.Set());
                Assert.True(done.Wait(10000));
            }
            var cipher = File.ReadAllBytes(encrypted);
            // Checks that the output file actually differs from the plaintext and is not a copy.
            Assert.NotEqual(data, cipher);

            byte[] plain = null;
            using (var done = new ManualResetEventSlim())
            {
                // plain is only assigned on success. If the error callback runs instead, plain
                // stays null and the final Assert.Equal fails.
                new AESHelper().DecryptFile(encrypted, new AESCryptoTransform(key), bytes => { plain = bytes; done.Set(); }, e => done.Set());
                Assert.True(done.Wait(10000));
            }
            Assert.Equal(data, plain);
        }

        [Fact]
        public void VersionsOrderByEachDottedPart()
        {
            // 1.10.0 must rank above 1.9.7. Only a numeric, part-by-part comparison gives that; a
            // string comparison would put "1.10" first.
            Assert.True(new VersionObject("1.10.0", VersionObject.BuildType.SDK) >= new VersionObject("1.9.7", VersionObject.BuildType.SDK));
            // With an equal prefix, the version with the extra part is greater: 2.0 < 2.0.1.
            Assert.True((VersionObject)"2.0" < (VersionObject)"2.0.1");
            Assert.False((VersionObject)"3.1.2" < (VersionObject)"3.1.2");
            // ToString gives back the dotted text exactly as it was passed in.
            Assert.Equal("1.4.12", new VersionObject("1.4.12", VersionObject.BuildType.Client).ToString());
        }

        [Fact]
        public void SerializedUserReadsBack()
        {
            var user = new SDKUserDTO { Id = "42", NickName = "maker", Developer = true };
            var copy = user.SerializeObject().DeserializeObject<SDKUserDTO>();
            Assert.Equal("42", copy.Id);
            Assert.Equal("maker", copy.NickName);
            Assert.True(copy.Developer);
            // For NotSerializable the helper returns null rather than throwing.
            Assert.Null(new NotSerializable().SerializeObject());
        }

        class NotSerializable
        {
            public int Value = 1;
        }

        [Fact]
        public void ResponseReadsSuccessAndErrorBodies()
        {
            var ok = new HttpResponseMessage(HttpStatusCode.OK)
            {
                RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/user"),
                Content = new StringContent("{\"Id\":\"7\",\"NickName\":\"n\"}", Encoding.UTF8, "application/json")
            };
            // A 200 response with a JSON body becomes SUCCESS, and LoadAs reads that body as a
            // user.
            var success = ok.ToResponseObject().Result;
            Assert.Equal(ResponseStatus.SUCCESS, success.Status);
            Assert.Equal("7", success.LoadAs<SDKUserDTO>().Id);

            var bad = new HttpResponseMessage(HttpStatusCode.Unauthorized)
            {
                RequestMessage = new HttpRequestMessage(HttpMethod.Get, "http://127.0.0.1/user"),
                Content = new StringContent("{\"Status\":401,\"Title\":\"Unauthorized\",\"Description\":\"Wrong password\"}", Encoding.UTF8, "application/json")
            };
            // For a 401 the JSON body is parsed into Error, carrying its Status and Description.
            var error = bad.ToResponseObject().Result;
            Assert.Equal(ResponseStatus.ERROR, error.Status);
            Assert.Equal(401, error.Error.Status);
            Assert.Equal("Wrong password", error.Error.Description);
        }
    }
}
