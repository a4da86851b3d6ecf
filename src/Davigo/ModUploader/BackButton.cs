/*
 * Singleton back button that returns to a remembered screen. Every screen change resets that
 * target to Account, so SetPreviousScreen must be called after EnterScreen for the choice to
 * survive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class BackButton : SingletonBehaviour<BackButton>
    {
        [SerializeField]
        private ScreenType defaultScreenType;
        
        private ScreenType previousScreen;
        
        public bool ShowBackButton
        {
            // Hiding deactivates the whole GameObject, which also stops its Button from receiving
            // clicks.
            set => gameObject.SetActive(value);
        }

        public void SetPreviousScreen(ScreenType screenType)
        {
            previousScreen = screenType;
            Debug.Log($"Set previous screen to {previousScreen}");
        }

        private void Awake()
        {
            AppScreenController.Instance.OnScreenChange += () =>
            {
                previousScreen = ScreenType.Account;
                Debug.Log("Reset screen");
            };
            
            var button = GetComponent<Button>();
            
            button.onClick.AddListener(() =>
            {
                AppScreenController.Instance.EnterScreen(previousScreen);
            });
        }
    }
}
