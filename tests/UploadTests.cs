/*
 * Checks uploading a new map from the preview form: what a successful upload writes into the
 * store, how a refused upload reports its error, and the way back to the Account screen.
 * OpenPreview writes a valid map and takes the session to the preview form.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Garnevio.Govigedit;
using UnityEngine;
using Xunit;

namespace Davigo.ModUploader.Tests
{
    public class UploadTests
    {
        private static string OpenPreview(Session session)
        {
            var map = session.MakeMap("arena.govimap");
            return session.Run("click UploadNewMap", $"type MapFile {map}", "click SubmitButton");
        }

        [Fact]
        public void UploadCreatesAPageHoldingTheMapFile()
        {
            using (var session = new Session(signedIn: true))
            {
                OpenPreview(session);

                var frame = session.Run("type TitleInput My Arena", "type DescriptionInput Two towers", "click UploadButton");
                Assert.Contains("StatusText: Upload complete!", frame);
                Assert.Contains("ProgressBar: (slider 1)", frame);
                Assert.Contains("BackButton: (button)", frame);

                // In a fresh store the first page is folder 1, which holds name, summary, logo and
                // numbered modfile zip and json files.
                var page = Path.Combine(session.Store, "mods", "1");
                Assert.Equal("My Arena", File.ReadAllText(Path.Combine(page, "name.txt")));
                Assert.Equal("Two towers", File.ReadAllText(Path.Combine(page, "summary.txt")));
                Assert.Equal(Session.Png, File.ReadAllBytes(Path.Combine(page, "logo.png")));
                using (var file = ZipFile.OpenRead(Path.Combine(page, "modfile1.zip")))
                    Assert.Equal("arena.govimap", file.Entries.Single().FullName);
                var metadata = JsonUtility.FromJson<RemoteMapMetadata>(File.ReadAllText(Path.Combine(page, "modfile1.json")));
                Assert.Equal(GovigeditUtility.CurrentVersion, metadata.exportedVersion);
                // The json must carry the version and performance figures that MakeMap wrote.
                Assert.Equal(new QuestPerformanceSnapshot(1200, true, 7), metadata.performanceSnapshot);
            }
        }

        [Fact]
        public void RefusedUploadShowsTheErrorAndAFailedTask()
        {
            using (var session = new Session(signedIn: true))
            {
                OpenPreview(session);

                // A type command with no value empties the title, and the upload refuses it, so no
                // page folder is made.
                var frame = session.Run("type TitleInput", "click UploadButton");
                Assert.Matches(@"ErrorText: \d+: ", frame);
                Assert.Contains("StatusText: Failed to create the mod page.", frame);
                Assert.False(Directory.Exists(Path.Combine(session.Store, "mods", "1")));
            }
        }

        [Fact]
        public void ReturnToMenuButtonReturnsToAccount()
        {
            using (var session = new Session(signedIn: true))
            {
                OpenPreview(session);

                // The title is left as the map's own name, the upload succeeds, and
                // ReturnToMenuButton then shows the Account screen.
                Assert.Contains("AuthedText", session.Run("click UploadButton", "click ReturnToMenuButton"));
            }
        }
    }
}
