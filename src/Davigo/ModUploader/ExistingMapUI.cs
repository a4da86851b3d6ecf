/*
 * List entry that shows a map's title, summary and preview image, filled either from a mod.io
 * ModProfile or from a local CustomMap.
 */
using System.IO;
using ModIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class ExistingMapUI : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text title;
        [SerializeField]
        private TMP_Text summary;
        [SerializeField]
        private RawImage previewImage;

        /// <summary>
        /// Only the ModProfile overload sets Id; entries built from local maps keep the default
        /// ModId.
        /// </summary>
        public ModId Id { get; private set; }
        
        public void Initialize(ModProfile modProfile)
        {
            Id = modProfile.id;
            title.text = modProfile.name;
            summary.text = modProfile.summary;
        }

        public void Initialize(Garnevio.Govigedit.CustomMap map)
        {
            title.text = map.Metadata.MapNameUi;
            // Appends the map's file name on a new line, dimmed by TextMeshPro's alpha tag.
            summary.text = map.Metadata.mapDescription + $"\n<alpha=#66>{Path.GetFileName(map.path)}</color>";
            // Without a preview image the prefab's existing texture stays.
            if (map.PreviewImage != null)
            {
                SetTexture(map.PreviewImage);
            }
        }

        public void SetTexture(Texture2D texture)
        {
            previewImage.texture = texture;
        }
    }
}
