/*
 * Lets the user edit the title and description of a new map before upload. SetMap must be called
 * first; it fills the fields and preview from the chosen CustomMap. Clicking upload switches to
 * the progress screen and creates the mod page through ModIOManager. When that finishes, returning
 * to the menu is allowed again.
 */
using Cysharp.Threading.Tasks;
using Garnevio.Govigedit;
using ModIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class PreviewScreen : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField titleInput;

        [SerializeField]
        private TMP_InputField descriptionInput;

        [SerializeField]
        private RawImage previewImage;

        [SerializeField]
        private Button uploadButton;

        [SerializeField]
        private Texture2D defaultPreviewTexture;
        
        private CustomMap customMap;
        
        private void Awake()
        {
            uploadButton.onClick.AddListener(() =>
            {
                UploadMod().Forget();
            });
        }

        private async UniTask UploadMod()
        {
            // Back navigation stays hidden until CreateModPage has completed.
            var screen = AppScreenController.Instance.EnterScreen<ProgressScreen>(ScreenType.ProgressBar);
            screen.AllowReturnToMenu = false;
            // The cast holds because SetMap always assigns a Texture2D: either the map's preview
            // image or defaultPreviewTexture.
            await ModIOManager.Instance.CreateModPage(customMap, titleInput.text, descriptionInput.text, (Texture2D) previewImage.texture);
            screen.AllowReturnToMenu = true;
        }

        public void SetMap(CustomMap customMap)
        {
            this.customMap = customMap;
            titleInput.text = this.customMap.Metadata.mapName;
            descriptionInput.text = this.customMap.Metadata.mapDescription;
            var previewImage = this.customMap.PreviewImage;
            // Maps without a preview image fall back to defaultPreviewTexture, so the upload
            // always has an image.
            this.previewImage.texture = previewImage == null ? defaultPreviewTexture : previewImage;
        }
    }
}
