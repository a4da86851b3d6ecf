/*
 * Drives one player per test through its text interface: each command goes to Player.Run, and the
 * frame it returns is kept in Frame. Settings go to a new temp folder through XDG_CONFIG_HOME.
 * Dispose destroys the player, restores console output and deletes the folder. Parallel test runs
 * are switched off because sessions share that environment variable and the console.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Garnevio.Govigedit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Davigo.ModUploader.Tests
{
    /// <summary>
    /// One run of the player in a config folder of its own; the scene and the folder go on dispose.
    /// </summary>
    public sealed class Session : IDisposable
    {
        /// <summary>
        /// Preview bytes written into each map made with a preview; UploadTests compares a page's
        /// logo with them.
        /// </summary>
        public static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAADCAIAAAA7ljmRAAAADElEQVR42mNgIAoAAAAnAAH0usIGAAAAAElFTkSuQmCC");

        private readonly string config = Directory.CreateTempSubdirectory().FullName;
        /// <summary>
        /// Saved so that Dispose can undo any test that redirects Console.Out.
        /// </summary>
        private readonly TextWriter output = Console.Out;
        private Player player;

        public Session(bool signedIn = false, bool start = true)
        {
            // Set before Restart, so that the first player already uses this session's folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            if (start)
                Restart();
            if (signedIn)
                SignIn("a.user@example.com");
        }

        public string Frame { get; private set; }
        public string Store => Path.Combine(Application.persistentDataPath, "mod.io");
        /// <summary>
        /// Takes the second space-separated field of the mailbox's last line; SignInTests shows
        /// that a line starts with the address and a space.
        /// </summary>
        public string MailedCode => File.ReadLines(Path.Combine(Store, "mailbox.txt")).Last().Split(' ')[1];

        public string Run(params string[] commands)
        {
            foreach (var command in commands)
                Frame = player.Run(command);
            return Frame;
        }

        public void Restart()
        {
            // The old player is destroyed before a new one is built, so only one runs at a time.
            player?.Destroy();
            player = new Player();
            Frame = player.Frame();
        }

        public string SignIn(string email)
        {
            Run($"type Email {email}", "click LogInButton");
            // The code is read only after LogInButton has mailed it.
            return Run($"type Code {MailedCode}", "click SubmitCodeButton");
        }

        /// <summary>
        /// Writes a map file to the maps folder: a full export with a preview unless changed.
        /// </summary>
        public string MakeMap(string fileName, Action<MapSettings> change = null)
        {
            var settings = new MapSettings
            {
                exportedVersion = GovigeditUtility.CurrentVersion,
                hasPreviewImage = true,
                supportedPlatforms = (SupportedPlatform[])Enum.GetValues(typeof(SupportedPlatform)),
                performanceSnapshot = new QuestPerformanceSnapshot(1200, true, 7),
                mapName = "Arena",
                mapAuthor = "Ann",
                mapDescription = "Two towers"
            };
            change?.Invoke(settings);
            var path = Path.Combine(AppPaths.GetCustomMapsDirectoryPath(), fileName);
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                using (var writer = new StreamWriter(archive.CreateEntry("metadata.json").Open()))
                    writer.Write(JsonUtility.ToJson(settings));
                if (settings.hasPreviewImage)
                {
                    using (var stream = archive.CreateEntry("preview.png").Open())
                        stream.Write(Png);
                }
            }

            return path;
        }

        /// <summary>
        /// Uploads a full map as a new page with the given title, back on the Account screen after.
        /// </summary>
        public void UploadPage(string title)
        {
            var map = MakeMap(title + ".govimap");
            // The typed title replaces the map's own name, so each page gets the title asked for;
            // ReturnToMenuButton leaves the session on the Account screen.
            Run("click UploadNewMap", $"type MapFile {map}", "click SubmitButton", $"type TitleInput {title}", "click UploadButton", "click ReturnToMenuButton");
        }

        public void Dispose()
        {
            player?.Destroy();
            Console.SetOut(output);
            Directory.Delete(config, true);
        }
    }
}
