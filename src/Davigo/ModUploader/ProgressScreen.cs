/*
 * Shows upload progress by polling every frame. The status text mirrors ModIOManager.CurrentTask
 * and the slider follows the current mod.io upload handle. AllowReturnToMenu only toggles the
 * shared back button, and the return button always goes to the Account screen.
 */
using ModIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class ProgressScreen : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text statusText;

        [SerializeField]
        private Slider progressBarSlider;

        [SerializeField]
        private Button returnToMenuButton;

        public bool AllowReturnToMenu
        {
            // Write-only with no stored state, so the screen can't read back whether returning is
            // allowed.
            set => BackButton.Instance.ShowBackButton = value;
        }

        private void Awake()
        {
            returnToMenuButton.onClick.AddListener(() =>
            {
                AppScreenController.Instance.EnterScreen(ScreenType.Account);
            });
        }

        private void Update()
        {
            statusText.text = ModIOManager.Instance.CurrentTask;
            var currentUploadHandle = ModIOUnity.GetCurrentUploadHandle();
            // With no upload in progress, the slider keeps its last value while the status text
            // still updates.
            if (currentUploadHandle == null)
                return;

            progressBarSlider.value = currentUploadHandle.Progress;
        }

        private static string BytesToString(long byteCount)
        {
            string[] suf = { "B", "KB", "MB", "GB", "TB", "PB", "EB" }; //Longs run out around EB
            if (byteCount == 0)
                return "0" + suf[0];
            long bytes = System.Math.Abs(byteCount);
            int place = System.Convert.ToInt32(System.Math.Floor(System.Math.Log(bytes, 1024)));
            double num = System.Math.Round(bytes / System.Math.Pow(1024, place), 1);
            return (System.Math.Sign(byteCount) * num).ToString() + suf[place];
        }
    }
}
