/*
 * Runs the host's play mode either in the copied sample world or in a scene built by World,
 * feeding named inputs through Play and stepping frames. It then checks the spawned player, the
 * menu and cursor, grabbing, walking and respawning. Each test gets a fresh temp project from the
 * constructor, and Dispose leaves play mode so the next test starts in edit mode. Player looks the
 * controller up on every call, because it exists only while play mode runs with exactly one world
 * config.
 */
using System;
using System.IO;
using EditorHost;
using RaldaVio.Bundles.Worlds;
using RaldaVio.SDK.Configs;
using RaldaVio.SDK.Managers;
using UnityEditor;
using UnityEditor.SceneManagement;
using UnityEngine;
using Xunit;

namespace RaldaVio.Tests
{
    /// <summary>World test mode: the host's play mode in a scene with a WorldSDKConfig.</summary>
    public class PlayModeTests : IDisposable
    {
        public PlayModeTests()
        {
            Host.Start();
            Host.OpenProject(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName);
        }

        public void Dispose() => Host.ExitPlayMode();

        /// <summary>An open scene holding one world config with its spawn point (and no floor under it).</summary>
        static WorldSDKConfig World(params Vector3[] spawns)
        {
            // An empty scene, so the only configs present are the ones made below.
            EditorSceneManager.NewScene(NewSceneSetup.EmptyScene);
            WorldSDKConfig config = null;
            // One GameObject per spawn. Only the last config is returned, and two spawns give two
            // configs, which keeps the player from spawning.
            foreach (var spawn in spawns)
            {
                config = new GameObject("World").AddComponent<WorldSDKConfig>();
                // The WorldConfig comes from the same GameObject the WorldSDKConfig was added to,
                // and the lines below write into it.
                config.Config = config.GetComponent<RaldaVio.Bundles.Configs.WorldConfig>();
                config.Config.SpawnPointPos = spawn;
                // There is no floor, so the player falls from y = 0 through -5. The falling test
                // then expects the lowest point in [-7.5, -6] before the jump back up.
                config.Config.RespawnHeightY = -5;
            }
            return config;
        }

        static Transform Player() => UnityEngine.Object.FindObjectOfType<RaldaVio.SDK.Controllers.PlayerController>()?.transform;

        static void Play(params string[] input)
        {
            // Play mode is entered only once, so a second Play call continues the same session
            // with its held inputs.
            if (!Host.Playing) Host.EnterPlayMode();
            Host.Frames(2);
            foreach (var step in input)
            {
                Host.PlayInput(step);
                Host.Frames(10);
            }
        }

        static void SampleWorld()
        {
            var sample = Fixtures.Sample("World", "Assets", "Scenes");
            // The scene is copied into Assets/Scenes because OpenScene takes the project-relative
            // path.
            Directory.CreateDirectory(Path.Combine(Application.dataPath, "Scenes"));
            File.Copy(Path.Combine(sample, "SampleWorld.unity"), Path.Combine(Application.dataPath, "Scenes", "SampleWorld.unity"));
            EditorSceneManager.OpenScene("Assets/Scenes/SampleWorld.unity");
        }

        [Fact]
        public void SampleWorldSpawnsThePlayerAtTheSpawnPoint()
        {
            SampleWorld();
            Play();

            Assert.True(EditorApplication.isPlaying);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<WorldTestingManager>());
            // The sample scene's spawn point is at (2, 0, 3), and the camera sits 1.8 above the
            // player.
            Assert.True(Vector3.Distance(new Vector3(2, 0, 3), Player().position) < 1e-3f);
            Assert.Equal(1.8f, Player().Find("Camera").localPosition.y, 3);
        }

        [Fact]
        public void GrabCarriesTheLookedAtCrateUntilReleased()
        {
            SampleWorld();
            var crate = GameObject.Find("Crate");
            // "menu" first closes the menu that starts open. The grab is then held while the look
            // turns the view.
            Play("menu", "grab=1", "look=-3,0");
            Assert.True(crate.transform.IsChildOf(Player()));
            Assert.True(crate.GetComponent<Rigidbody>().isKinematic);

            Play("grab=0");
            Assert.Null(crate.transform.parent);
            Assert.False(crate.GetComponent<Rigidbody>().isKinematic);
            // Once released, the crate is back under physics and ends below z = 3.
            Assert.True(crate.transform.position.z < 3);
        }

        [Fact]
        public void MoveInputWalksOnlyAfterTheMenuIsClosed()
        {
            // Respawn checks are off, so falling with no floor never moves the player back to x =
            // 0.
            World(new Vector3(0, 0, 0)).Config.RespawningBehavior = RespawningBehaviorType.DisableRespawnHeightChecking;

            // While the menu is open, a move input leaves x at 0.
            Play("move=1,0");
            Assert.Equal(0, Player().position.x, 3);

            Play("menu");
            // The move set earlier is still held: closing the menu alone walks the player along
            // +x, past 1 within the 10 frames.
            Assert.True(Player().position.x > 1);
            Assert.Equal(0, Player().position.z, 3);
        }

        [Fact]
        public void FallingBelowTheRespawnHeightPutsThePlayerBack()
        {
            World(new Vector3(1, 0, 1));
            Play();
            float lowest = 0, last = 0;
            var respawned = false;
            // A respawn shows as the first frame whose y is above the previous frame's y. The loop
            // gives up after 100 frames.
            for (var i = 0; i < 100 && !respawned; i++)
            {
                Host.Frames(1);
                respawned = Player().position.y > last;
                last = Player().position.y;
                lowest = Math.Min(lowest, last);
            }
            Assert.True(respawned);
            Assert.InRange(lowest, -7.5f, -6f);
            Assert.Equal(1, Player().position.x, 3);
        }

        [Fact]
        public void SecondFallToTheRespawnHeightTakesAsLongAsTheFirst()
        {
            World(new Vector3(1, 0, 1));
            Play();
            // Counts frames until y rises (one respawn), or returns 0 after 200 frames. Two calls
            // in a row compare a first fall with one that starts right after a respawn.
            int FramesUntilRespawned()
            {
                var last = Player().position.y;
                for (var frames = 1; frames <= 200; frames++)
                {
                    Host.Frames(1);
                    if (Player().position.y > last) return frames;
                    last = Player().position.y;
                }
                return 0;
            }
            var first = FramesUntilRespawned();
            var second = FramesUntilRespawned();

            Assert.NotEqual(0, first);
            // A second fall within 2 frames of the first shows that the fall starts over from rest
            // after a respawn.
            Assert.InRange(second, first - 2, first + 2);
        }

        [Fact]
        public void MenuSwitchTogglesTheMenu()
        {
            World(Vector3.zero);
            Play();
            // The menu lives under the clone of WorldTestingManager that play mode spawns.
            var menu = GameObject.Find("WorldTestingManager(Clone)/Canvas/Menu");
            Assert.True(Cursor.visible);

            Play("menu");
            Assert.False(menu.activeSelf);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

            Play("menu");
            Assert.True(menu.activeSelf);
            Assert.True(Cursor.visible);
        }

        [Fact]
        public void ExitButtonEndsPlayModeAndBringsTheSceneBack()
        {
            World(Vector3.zero);
            Play("click=Exit");

            Assert.False(Host.Playing);
            Assert.False(EditorApplication.isPlaying);
            Assert.Null(Player());
            // After Exit, the edited scene is back with its World object and no player.
            Assert.NotNull(GameObject.Find("World"));
        }

        [Fact]
        public void NothingSpawnsWithAutolaunchTurnedOffInTheWindowOrTwoConfigs()
        {
            World(Vector3.zero);
            RaldaVio.SDK.Editor.UIToolkitWindows.WindowWorldTesting.ShowWindow();
            // Clicking Autolaunch in the world testing window turns it off; the next line confirms
            // the stored flag.
            Host.RunInput(new[] { ("--click", "Autolaunch") }, 1);
            Host.CloseAll();
            Assert.False(WorldTestingInitializationManager.Autolaunch);
            Play();
            Assert.Null(Player());
            Host.ExitPlayMode();

            // Autolaunch is restored so only the two configs keep the player from spawning.
            WorldTestingInitializationManager.Autolaunch = true;
            World(Vector3.zero, Vector3.one);
            Play();
            Assert.Null(Player());
            Assert.Contains(Debug.Entries, e => e.message.Contains("More than 1 WorldConfig"));
        }
    }
}
