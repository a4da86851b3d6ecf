/*
 * Defines IEnter and IExit, the hooks AppScreenController calls on a screen's components when that
 * screen is entered or left. SelectMapScreen lists local .govimap files from the custom maps
 * folder, or takes a path from a file dialog, and validates the chosen map. It then either opens
 * PreviewScreen for a new mod or uploads straight to an existing one. The mode is a ModId:
 * NewModMode sets ModId.Null and ExistingModMode stores a real id. Both also set where the back
 * button returns, so they must run after the screen is entered.
 */
using System.IO;
using System.IO.Compression;
using Cysharp.Threading.Tasks;
using Garnevio.Govigedit;
using ModIO;
using SFB;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public interface IEnter 
    {
        void Enter();
    }

    public interface IExit
    {
        void Exit();
    }
    
    public class SelectMapScreen : MonoBehaviour, IEnter
    {
        [SerializeField]
        private TMP_InputField mapFileInput;

        [SerializeField]
        private Button selectMapButton;

        [SerializeField]
        private Button submitButton;

        [SerializeField]
        private ExistingMapUI mapUIPrefab;

        [SerializeField]
        private GameObject spinner;
        
        /// <summary>
        /// ModId.Null means a new mod page; any other value is the existing mod that the file is
        /// added to.
        /// </summary>
        private ModId modId;
        private SelectableList list;
        private bool isRefreshing;
        
        private void Awake()
        {
            list = GetComponentInChildren<SelectableList>();

            selectMapButton.onClick.AddListener(OpenFileBrowser);
            submitButton.onClick.AddListener(UploadMap);
            // Submit is enabled only while the typed or selected path names an existing file.
            mapFileInput.onValueChanged.AddListener(x => submitButton.interactable = File.Exists(x));
        }

        public void NewModMode()
        {
            modId = ModId.Null;
            BackButton.Instance.SetPreviousScreen(ScreenType.Account);
        }

        public void ExistingModMode(ModId modId)
        {
            this.modId = modId;
            BackButton.Instance.SetPreviousScreen(ScreenType.SelectExistingMap);
        }

        /// <summary>
        /// Rebuilds the local map list every time the screen is entered.
        /// </summary>
        public void Enter()
        {
            Refresh();
        }

        private void Refresh()
        {
            try
            {
                isRefreshing = true;
                spinner.SetActive(true);
                list.Clear();
                // Takes only .govimap files directly inside the folder; GetCustomMapsDirectoryPath
                // creates the folder if it is missing, so a first run gives an empty list.
                var files = Directory.GetFiles(AppPaths.GetCustomMapsDirectoryPath(), "*.govimap");

                for (var i = 0; i < files.Length; i++)
                {
                    var file = files[i];
                    try
                    {
                        // Quote characters are stripped before parsing; a map whose Metadata is
                        // null is skipped without an error.
                        var customMap = new CustomMap(file.Replace("\"", ""));

                        if (customMap.Metadata == null)
                            continue;

                        var mapUi = Instantiate(mapUIPrefab, list.transform);
                        mapUi.Initialize(customMap);
                        var listItem = mapUi.GetComponent<SelectableListItem>();
                        listItem.GetComponentInParent<Button>().onClick.AddListener(() =>
                        {
                            // file is declared inside the loop body, so each listener captures its
                            // own path; setting the text also fires onValueChanged and updates
                            // submit.
                            mapFileInput.text = file;
                        });
                        list.ListItems.Add(listItem);
                    }
                    catch (System.Exception e)
                    {
                        // A failing file shows its error and the loop moves on to the next file.
                        ErrorDisplay.Instance.ShowError(e.Message);
                    }
                }
            }
            catch (System.Exception e)
            {
                ErrorDisplay.Instance.ShowError(e.Message);
            }
            finally
            {
                spinner.SetActive(false);
                isRefreshing = false;
            }
        }

        private void UploadMap()
        {
            // Checks run in order: readable metadata, then a preview image, then a full export;
            // the first failure shows a message and aborts.
            var customMap = new CustomMap(mapFileInput.text.Replace("\"", ""));

            if (customMap.Metadata == null)
            {
                ErrorDisplay.Instance.ShowError("Map file is not valid! check if there's an update to the uploader, this one might not support that version." + $"\n(This uploader supports {GovigeditUtility.CurrentVersion})");
                return;
            }

            if (customMap.PreviewImage == null)
            {
                ErrorDisplay.Instance.ShowError("Maps require preview images to be uploaded. Please specify a preview image in your map settings, and then re-export your map.");
                return;
            }
            
            // A full export lists as many platforms as SupportedPlatform has members, two; e.g. a
            // map exported only for StandaloneWindows64 has length 1 and is rejected.
            if (customMap.Metadata.supportedPlatforms.Length != System.Enum.GetValues(typeof(SupportedPlatform)).Length)
            {
                ErrorDisplay.Instance.ShowError("Looks like you're trying to upload a quick export version of a map. Please export the full version of the map!");
                return;
            }

            if (modId == ModId.Null)
            {
                // SetPreviousScreen comes after EnterScreen because entering resets the back
                // target to Account.
                var screen = AppScreenController.Instance.EnterScreen<PreviewScreen>(ScreenType.PreviewMap);
                BackButton.Instance.SetPreviousScreen(ScreenType.SelectMap);
                screen.SetMap(customMap);
            }
            else
            {

                var screen = AppScreenController.Instance.EnterScreen<ProgressScreen>(ScreenType.ProgressBar);
                screen.AllowReturnToMenu = false;

                // A local function lets the upload run fire-and-forget while the click handler
                // returns; the back button reappears only after AddFileToPage completes.
                async UniTaskVoid UploadFile()
                {
                    await ModIOManager.Instance.AddFileToPage(modId, customMap);
                    screen.AllowReturnToMenu = true;
                }

                UploadFile().Forget();
            }
        }

        private void OpenFileBrowser()
        {
            var extensions = new[]
            {
                new ExtensionFilter("Govigedit maps", "govimap")
            };

            // Single-select dialog that opens in the custom maps folder, filtered to .govimap.
            var files = StandaloneFileBrowser.OpenFilePanel("Davigo Mod Uploader", AppPaths.GetCustomMapsDirectoryPath(), extensions, false);
        
            // The text changes only when a path comes back, which also re-runs the submit check.
            if (files.Length > 0)
                mapFileInput.text = files[0];
        }
    }
}
