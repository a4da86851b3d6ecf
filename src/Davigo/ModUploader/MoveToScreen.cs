/*
 * Button that switches to a configured screen, then runs an event set in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    public class MoveToScreen : MonoBehaviour
    {
        [SerializeField]
        private ScreenType screenType;

        [SerializeField]
        private UnityEvent onSwitchScreen;
        
        private void Awake()
        {
            GetComponent<Button>().onClick.AddListener(() =>
            {
                AppScreenController.Instance.EnterScreen(screenType);
                // Invoked after EnterScreen, so anything it sets is not undone by OnScreenChange
                // listeners such as BackButton's reset.
                onSwitchScreen.Invoke();
            });
        }
    }
}
