/*
 * Creates a mod page and uploads the map into it, keeping a status line that the progress screen
 * reads. CreateModPage asks the mod.io plug-in for a new profile. Only when
 * ErrorDisplay.Instance.CheckResult accepts the result does it hand the new mod id to
 * AddFileToPage. AddFileToPage copies the map file into a fresh temporary folder, uploads that
 * folder with the map's remote metadata as JSON, and sets the final status from the check of the
 * upload result.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using Garnevio.Govigedit;
using ModIO;
using UnityEngine;

namespace Davigo.ModUploader
{
    public class ModIOManager : SingletonBehaviour<ModIOManager>
    {
        public bool IsAuthed { get; set; }

        /// <summary>
        /// The status line of the running or last task, shown by the progress screen.
        /// </summary>
        public string CurrentTask { get; private set; }

        public async UniTask CreateModPage(CustomMap map, string name, string summary, Texture2D logo)
        {
            CurrentTask = "Creating mod page...";
            var details = new ModProfileDetails
            {
                name = name,
                summary = summary,
                logo = logo
            };
            var result = await ModIOUnityAsync.CreateModProfile(ModIOUnity.GenerateCreationToken(), details);

            // When the creation fails, the method stops here and nothing is uploaded.
            if (!ErrorDisplay.Instance.CheckResult(result.result))
            {
                CurrentTask = "Failed to create the mod page.";
                return;
            }

            await AddFileToPage(result.value, map);
        }

        /// <summary>
        /// Uploads a folder holding just the map file, with the map's remote metadata.
        /// </summary>
        public async UniTask AddFileToPage(ModId modId, CustomMap map)
        {
            CurrentTask = "Uploading map file...";
            // A random folder name gives each upload a fresh, empty directory, so the map file is
            // the only file in it.
            var directory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.Copy(map.path, Path.Combine(directory, Path.GetFileName(map.path)));
            var details = new ModfileDetails
            {
                modId = modId,
                directory = directory,
                metadata = JsonUtility.ToJson(RemoteMapMetadata.FromCustomMap(map))
            };
            var result = await ModIOUnityAsync.UploadModfile(details);
            // The folder is deleted before the result is checked, so a failed upload also removes
            // it.
            Directory.Delete(directory, true);

            CurrentTask = ErrorDisplay.Instance.CheckResult(result) ? "Upload complete!" : "Failed to upload the map file.";
        }
    }
}
