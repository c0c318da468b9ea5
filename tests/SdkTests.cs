// Parts 002 and 003: stored login data, a sign-in request, the upload DTO, mesh statistics and world sizes.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using EditorHost;
using RaldaVio.Bundles;
using RaldaVio.Bundles.Blockchain;
using RaldaVio.Bundles.Configs;
using RaldaVio.Bundles.Worlds;
using RaldaVio.Bundles.Worlds.Blockchain;
using RaldaVio.Common.Response;
using RaldaVio.SDK;
using RaldaVio.SDK.Controllers;
using RaldaVio.SDK.Helpers;
using RaldaVio.SDK.Managers;
using RaldaVio.User;
using RaldaVio.User.Authentication;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    /// <summary>
    /// Checks the SDK's static login state, its login request, upload DTO building, mesh statistics
    /// and world size tiers, mostly outside play mode.
    /// </summary>
    public class SdkTests
    {
        static void OpenNewProject() => Host.OpenProject(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);

        [Fact]
        public void TokenAndUserReadBackFromStorage()
        {
            // DataController's values are static and outlive the test, so they are saved here and
            // restored in finally.
            var oldToken = DataController.Token;
            var oldUser = DataController.User;
            var logins = 0;
            Action counter = () => logins++;
            DataController.OnLogin += counter;
            try
            {
                DataController.Token = "token-1";
                DataController.User = new SDKUserDTO { Id = "7", NickName = "maker", Token = "token-1" };
                // Setting both the token and the user raised OnLogin exactly once.
                Assert.Equal(1, logins);
                Assert.Equal("token-1", DataController.Token);
                Assert.Equal("maker", DataController.User.NickName);
                Assert.Equal("7", DataController.GetUserID);

                // After ClearUser no token is held, yet User stays non-null with a null Id.
                DataController.ClearUser();
                Assert.False(DataController.IsHaveToken);
                Assert.Null(DataController.User.Id);
            }
            finally
            {
                DataController.OnLogin -= counter;
                DataController.User = oldUser;
                DataController.Token = oldToken;
            }
        }

        [Fact]
        public void SignInSendsTheModelAsJsonAndHandsBackTheReply()
        {
            var port = new Random().Next(20000, 40000);
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                string body = null, contentType = null;
                // Serves exactly one request on a background thread, keeps its body and content
                // type, and replies with a JSON user.
                var served = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream)) body = reader.ReadToEnd();
                    contentType = context.Request.ContentType;
                    var reply = Encoding.UTF8.GetBytes("{\"Id\":\"9\",\"NickName\":\"maker\",\"Token\":\"t9\"}");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                });

                ResponseObject response = null;
                NetworkManager.TryLogin($"http://127.0.0.1:{port}/api/login", r => response = r, new LoginModel("maker@example.test", "secret"));
                // RunPending is pumped every 10 ms, up to 500 times, because the loop waits for
                // the callback that sets response to run.
                for (var i = 0; i < 500 && response == null; i++)
                {
                    MainThread.RunPending();
                    Thread.Sleep(10);
                }

                Assert.True(served.Wait(5000));
                Assert.StartsWith("application/json", contentType);
                // The login model is sent as JSON with the address under Login.
                Assert.Equal("maker@example.test", Newtonsoft.Json.Linq.JObject.Parse(body)["Login"].ToString());
                Assert.Equal(ResponseStatus.SUCCESS, response.Status);
                Assert.Equal("t9", response.LoadAs<SDKUserDTO>().Token);
            }
        }

        [Fact]
        public void UploadDtoIsTheStoredDtoOfTheUploadCategory()
        {
            OpenNewProject();
            // The upload category decides which stored DTO GetAssetBundleDTO returns.
            DataController.UploadBundleType = CategoryType.Worlds;
            DataController.SetUploadBundleDTO(new WorldDTO { Id = 12, Subcategory = WorldsSubcategoryType.Normal });
            var info = new UploadingInfoStructure
            {
                ModelName = "Harbour",
                WorldBlockchainType = BlockchainType.Ethereum,
                WorldSizeMB = 300,
                PerformanceRank = PerformanceRankType.Balanced,
                FileSize = 4096
            };

            // The stored WorldDTO keeps Id 12 and takes name, size and rank from info. 300 MB with
            // Ethereum maps to tier M.
            var dto = Assert.IsType<WorldDTO>(info.GetAssetBundleDTO());
            Assert.Equal(12, dto.Id);
            Assert.Equal("Harbour", dto.Name);
            Assert.Equal(300, dto.WorldSize);
            Assert.Equal(BaseWorldType.M, dto.GetBaseWorldType());
            Assert.Equal(PerformanceRankType.Balanced, dto.PerformanceRank);

            // With an Unknown category there is no DTO at all.
            DataController.UploadBundleType = CategoryType.Unknown;
            Assert.Null(info.GetAssetBundleDTO());
        }

        [Fact]
        public void MeshAndTriangleCountsCoverTheWholeHierarchy()
        {
            var root = new GameObject("Avatar");
            try
            {
                var config = root.AddComponent<AvatarConfig>();
                // Four vertices and two triangles.
                var quad = new Mesh { vertices = new Vector3[4], triangles = new[] { 0, 1, 2, 0, 2, 3 } };
                var body = new GameObject("Body");
                body.transform.SetParent(root.transform);
                body.AddComponent<MeshFilter>().sharedMesh = quad;
                body.AddComponent<MeshRenderer>();
                var skin = new GameObject("Skin");
                skin.transform.SetParent(body.transform);
                skin.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { vertices = new Vector3[3], triangles = new[] { 0, 1, 2 } };
                // The skinned child is inactive but still counted. The expected totals are 2
                // meshes, 2 + 1 = 3 triangles and 4 + 3 = 7 vertices.
                skin.SetActive(false);

                Assert.Equal(2, config.GetMeshCount());
                Assert.Equal(3, config.GetTrisCount());
                Assert.Equal(7, config.GetVerticesCount());
            }
            finally
            {
                // DestroyImmediate because the test runs outside play mode.
                UnityEngine.Object.DestroyImmediate(root);
            }
        }

        [Fact]
        public void WorldSizesConvertByTierName()
        {
            // Traced cases: 1000 gives XL, the string "200" gives S_FE, "big" and 4 give NONE, the
            // Free chain gives NONE, M_FE gives 500, and Token1 gives 0.
            Assert.Equal(BaseWorldType.XL, BlockchainType.Ethereum.ConvertToBase(1000));
            Assert.Equal(BaseWorldType.S_FE, BlockchainType.Ethereum.ConvertToBase("200"));
            Assert.Equal(BaseWorldType.NONE, BlockchainType.Ethereum.ConvertToBase("big"));
            Assert.Equal(BaseWorldType.NONE, BlockchainType.Ethereum.ConvertToBase(4));
            Assert.Equal(BaseWorldType.NONE, BlockchainType.Free.ConvertToBase(100));
            Assert.Equal(500, BlockchainType.Ethereum.ConvertToSize(BaseWorldType.M_FE));
            Assert.Equal(0, BlockchainType.Ethereum.ConvertToSize(BaseWorldType.Token1));

            // S is 100 × 1024 × 1024 bytes. One byte more falls into S_FE, and anything past
            // XL_FE's length is MORE_MAX.
            var s = EthereumWorldType.S.SizeToLength();
            Assert.Equal(100L * 1024 * 1024, s);
            Assert.Equal(EthereumWorldType.S, WorldSizeTypeHelper.LengthToSize(s));
            Assert.Equal(EthereumWorldType.S_FE, WorldSizeTypeHelper.LengthToSize(s + 1));
            Assert.Equal(EthereumWorldType.MORE_MAX, WorldSizeTypeHelper.LengthToSize(EthereumWorldType.XL_FE.SizeToLength() + 1));
        }
    }
}
