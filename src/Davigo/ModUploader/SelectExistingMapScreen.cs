/*
 * Lists the signed-in user's mod.io creations so that one of them can receive a new map file. On
 * each entry the selection is cleared and the list is rebuilt from GetCurrentUserCreations, unless
 * a load is already running. Logos download in the background. Submit is enabled only while an
 * item is selected. It opens SelectMapScreen in existing-mod mode with the chosen mod's Id.
 */
using System;
using Cysharp.Threading.Tasks;
using Garnevio.Govigedit;
using ModIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class SelectExistingMapScreen : MonoBehaviour, IEnter
    {
        [SerializeField]
        private ExistingMapUI mapUIPrefab;
        
        [SerializeField]
        private Button submitButton;

        [SerializeField]
        private GameObject spinner;
        
        private SelectableList list;
        /// <summary>
        /// Prevents overlapping refreshes when the screen is re-entered before the previous load
        /// finishes.
        /// </summary>
        private bool isRefreshing;

        private void Awake()
        {
            list = GetComponentInChildren<SelectableList>();
            submitButton.interactable = false;
            list.OnElementSelected += _ =>
            {
                // Re-evaluated on every selection event, so deselecting disables submit again.
                submitButton.interactable = list.CurrentItem != null;
            };
            
            submitButton.onClick.AddListener(SubmitMap);
        }

        void IEnter.Enter()
        {
            list.SelectElementWithoutNotify(-1);
            submitButton.interactable = false;
            if (!isRefreshing)
            {
                Refresh().Forget();
            }
        }

        private void SubmitMap()
        {
            // A click without a selection shows a prompt instead of navigating.
            if (list.CurrentItem == null)
            {
                ErrorDisplay.Instance.ShowError("Please select a map.");
                return;
            }
            
            
            // The mode is set after EnterScreen because entering resets the back target to
            // Account; SelectMapScreen's Enter has already run by then.
            var screen = AppScreenController.Instance.EnterScreen<SelectMapScreen>(ScreenType.SelectMap);
            screen.ExistingModMode(list.CurrentItem.GetComponent<ExistingMapUI>().Id);
        }
        
        private async UniTask Refresh()
        {
            try
            {
                isRefreshing = true;
                spinner.SetActive(true);
                list.Clear();
                
                var filter = new SearchFilter();
                // A page size of int.MaxValue with index 0 requests every creation in a single
                // page, sorted by name.
                filter.SetPageSize(int.MaxValue);
                filter.SetPageIndex(0);
                filter.SortBy(SortModsBy.Name);
                var creationsResult = await ModIOUnityAsync.GetCurrentUserCreations(filter);

                if (!ErrorDisplay.Instance.CheckResult(creationsResult.result))
                {
                    return;
                }
                
                foreach (var modProfile in creationsResult.value.modProfiles)
                {
                    var mapUi = Instantiate(mapUIPrefab, list.transform);
                    mapUi.Initialize(modProfile);
                    
                    // Logos load asynchronously; each callback targets the mapUi captured in its
                    // own iteration.
                    ModIOUnity.DownloadTexture(modProfile.logoImage_640x360, (textureResult) =>
                    {
                        if (ErrorDisplay.Instance.CheckResult(textureResult.result))
                        {
                            // Unity's overloaded == treats a destroyed object as null, so a logo
                            // that arrives after its entry is gone is dropped.
                            if (mapUi != null)
                            {
                                mapUi.SetTexture(textureResult.value);
                            }
                        }
                    });

                    var listItem = mapUi.GetComponent<SelectableListItem>();
                    // Item events are routed to the list; deselecting passes -1, the same index
                    // used elsewhere here to clear the selection.
                    listItem.OnSelect += () =>
                    {
                        list.SelectElement(listItem);
                    };
                    listItem.OnDeselect += () =>
                    {
                        list.SelectElement(-1);
                    };
                    list.ListItems.Add(listItem);
                }
                
                list.SelectElementWithoutNotify(-1);
            }
            catch (Exception e)
            {
                ErrorDisplay.Instance.ShowError(e.Message);
                // Rethrown after being displayed, so the exception still reaches the forgotten
                // UniTask.
                throw;
            }
            finally
            {
                // Runs on every exit path, including the early return on a failed result, so the
                // spinner and the guard always reset.
                spinner.SetActive(false);
                isRefreshing = false;
            }
        }
    }
}
