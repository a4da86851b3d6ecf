/*
 * Checks the select-map screen for local map files: which files it lists and how it shows them,
 * when SubmitButton is enabled, and the checks Submit runs before the preview opens.
 * Session.MakeMap writes the maps, each a valid full export with at most one setting changed.
 */
using System.IO;
using Garnevio.Govigedit;
using Xunit;

namespace Davigo.ModUploader.Tests
{
    public class LocalMapTests
    {
        [Fact]
        public void SelectMapScreenListsTheReadableMaps()
        {
            using (var session = new Session(signedIn: true))
            {
                var arena = session.MakeMap("arena.govimap");
                var bridge = session.MakeMap("bridge.govimap", map => map.mapName = "Bridge");
                // Neither the old export version nor the non-zip file may be listed, and the
                // broken file must leave ErrorText on the screen.
                session.MakeMap("old.govimap", map => map.exportedVersion = new Version(0, 9, 0, ""));
                File.WriteAllText(Path.Combine(AppPaths.GetCustomMapsDirectoryPath(), "broken.govimap"), "not a zip");

                var frame = session.Run("click UploadNewMap");
                // Each title carries the author after the map name, and each summary carries the
                // file name, both wrapped in alpha tags.
                Assert.Contains("Title: Arena <alpha=#66>by Ann</color>", frame);
                Assert.Contains("Summary: Two towers\n<alpha=#66>arena.govimap</color>", frame);
                Assert.Contains("Preview: (image 4x3)", frame);
                Assert.Contains("Title: Bridge", frame);
                Assert.DoesNotContain("old.govimap", frame);
                Assert.Contains("ErrorText: ", frame);

                // The test does not fix the order of the two readable maps, so the path of the
                // second item is chosen by where Bridge appears relative to Arena.
                var second = frame.IndexOf("Title: Bridge") > frame.IndexOf("Title: Arena") ? bridge : arena;
                frame = session.Run("click MapItem 2");
                Assert.Contains($"MapFile: [{second}]", frame);
                Assert.Contains("SubmitButton: (button)", frame);
            }
        }

        [Fact]
        public void SubmitIsEnabledOnlyWhileMapFileNamesAFile()
        {
            using (var session = new Session(signedIn: true))
            {
                var map = session.MakeMap("arena.govimap");
                session.Run("click UploadNewMap");

                Assert.Contains("SubmitButton: (button)", session.Run($"type MapFile {map}"));
                // Appending one character makes the path name no file, which disables SubmitButton
                // again.
                Assert.Contains("SubmitButton: (button, disabled)", session.Run($"type MapFile {map}x"));
            }
        }

        [Fact]
        public void SubmitChecksTheMapBeforeOpeningThePreview()
        {
            using (var session = new Session(signedIn: true))
            {
                // Each map fails exactly one check: too old a version, no preview image, or
                // Android as its only platform, which the error calls a quick export.
                var refusals = new[]
                {
                    (session.MakeMap("old.govimap", map => map.exportedVersion = new Version(0, 9, 0, "")), $"Map file is not valid! check if there's an update to the uploader, this one might not support that version.\n(This uploader supports {GovigeditUtility.CurrentVersion})"),
                    (session.MakeMap("plain.govimap", map => map.hasPreviewImage = false), "Maps require preview images to be uploaded."),
                    (session.MakeMap("quick.govimap", map => map.supportedPlatforms = new[] { SupportedPlatform.Android }), "Looks like you're trying to upload a quick export version of a map.")
                };
                var full = session.MakeMap("full.govimap");
                session.Run("click UploadNewMap");

                foreach (var (map, error) in refusals)
                {
                    // After each refusal the select-map screen stays open, so the next path is
                    // typed into the same MapFile field.
                    var frame = session.Run($"type MapFile {map}", "click SubmitButton");
                    Assert.Contains("ErrorText: " + error, frame);
                    Assert.Contains("SelectMapButton", frame);
                }

                var preview = session.Run($"type MapFile {full}", "click SubmitButton");
                // The preview form is filled from the map's metadata, with its name as the title
                // and its description as the description.
                Assert.Contains("TitleInput: [Arena]", preview);
                Assert.Contains("DescriptionInput: [Two towers]", preview);
                Assert.Contains("PreviewImage: (image 4x3)", preview);
                Assert.Contains("SelectMapButton", session.Run("click BackButton"));
            }
        }
    }
}
