using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using ApiServer;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    // What several test classes build the same way: the back end's stand-in on a free port, a T-posed humanoid, a
    // copy of a sample folder; and the check that nothing logged an exception.
    static class Fixtures
    {
        public static Server StartServer(string users, string store, out int port)
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = new Server(port, users, store);
            server.Start();
            return server;
        }

        public static void AssertNoExceptionsSince(int logged)
        {
            lock (Debug.Entries)
                Assert.DoesNotContain(Debug.Entries.Skip(logged), e => e.Item1 == LogType.Exception);
        }

        /// <summary>The path of a file or folder under samples/.</summary>
        public static string Sample(params string[] path) =>
            Path.Combine(new[] { Path.GetDirectoryName(typeof(EditorHost.Host).Assembly.Location), "..", "..", "samples" }.Concat(path).ToArray());

        /// <summary>Copies the sample folder's files into a folder of their own.</summary>
        public static void CopySample(string sample, string to)
        {
            var from = Sample(sample);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, file.Substring(from.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>Bones named as the humanoid bones they are, under root, with an Animator holding their human avatar.</summary>
        public static Dictionary<string, Transform> HumanoidBones(GameObject root)
        {
            var bones = new Dictionary<string, Transform>();
            void Bone(string bone, string parent, Vector3 position)
            {
                var t = new GameObject(bone).transform;
                t.SetParent(parent == null ? root.transform : bones[parent], false);
                t.position = position;
                bones[bone] = t;
            }
            Bone("Hips", null, new Vector3(0, 1f, 0));
            Bone("Spine", "Hips", new Vector3(0, 1.2f, 0));
            Bone("Head", "Spine", new Vector3(0, 1.6f, 0));
            foreach (var (side, x) in new[] { ("Left", -1f), ("Right", 1f) })
            {
                Bone(side + "UpperLeg", "Hips", new Vector3(0.1f * x, 0.95f, 0));
                Bone(side + "LowerLeg", side + "UpperLeg", new Vector3(0.1f * x, 0.5f, 0));
                Bone(side + "Foot", side + "LowerLeg", new Vector3(0.1f * x, 0.08f, 0));
                Bone(side + "UpperArm", "Spine", new Vector3(0.2f * x, 1.45f, 0));
                Bone(side + "LowerArm", side + "UpperArm", new Vector3(0.45f * x, 1.45f, 0));
                Bone(side + "Hand", side + "LowerArm", new Vector3(0.7f * x, 1.45f, 0));
            }
            root.AddComponent<Animator>().avatar = AvatarBuilder.BuildHumanAvatar(root,
                new HumanDescription { human = bones.Keys.Select(b => new HumanBone { boneName = b, humanName = b }).ToArray() });
            return bones;
        }
    }
}
