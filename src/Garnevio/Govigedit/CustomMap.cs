using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace Garnevio.Govigedit
{
    /// <summary>
    /// An exported map file: a zip holding metadata.json and, when the map has one, preview.png.
    /// Throws when the file is not a zip; a missing entry or another version leaves Metadata null.
    /// </summary>
    public class CustomMap
    {
        public readonly string path;

        public MapSettings Metadata { get; }
        public Texture2D PreviewImage { get; }

        public CustomMap(string path)
        {
            this.path = path;

            using (var archive = ZipFile.OpenRead(path))
            {
                var metadataEntry = archive.GetEntry("metadata.json");
                if (metadataEntry == null)
                    return;

                var json = new StreamReader(metadataEntry.Open()).ReadToEnd();
                if (!JsonUtility.FromJson<MapSettingsVersionOnly>(json).exportedVersion.Equals(GovigeditUtility.CurrentVersion))
                    return;

                var metadata = JsonUtility.FromJson<MapSettings>(json);
                if (metadata.hasPreviewImage)
                {
                    var previewEntry = archive.GetEntry("preview.png");
                    if (previewEntry == null)
                        return;

                    var bytes = new MemoryStream();
                    previewEntry.Open().CopyTo(bytes);
                    var preview = new Texture2D(2, 2);
                    if (preview.LoadImage(bytes.ToArray()))
                        PreviewImage = preview;
                }

                Metadata = metadata;
            }
        }
    }
}
