/*
 * Singleton that shows one error line in a TMP text and hides it whenever the screen changes.
 * CheckResult turns a ModIO.Result into a pass or fail bool, hiding the error on success and
 * showing it on failure, so callers can return early on false.
 */
using TMPro;
using UnityEngine;

namespace Davigo.ModUploader
{
    public class ErrorDisplay : SingletonBehaviour<ErrorDisplay>
    {
        [SerializeField]
        private TMP_Text errorText;

        private void Awake()
        {
            AppScreenController.Instance.OnScreenChange += () =>
            {
                HideError();
            };
        }
        
        public bool CheckResult(ModIO.Result result)
        {
            // Known email and security-code failures get fixed wording; any other failure shows
            // the result's own message, e.g. "<errorCode>: Invalid email address.".
            var text = result.IsInvalidEmailAddress()
                ? "Invalid email address."
                : result.IsInvalidSecurityCode()
                    ? "Invalid security code."
                    : result.message;

            var message = $"{result.errorCode}: {text}";

            if (result.Succeeded())
            {
                HideError();
                return true;
            }
            ShowError(message);
            return false;
        }

        public void ShowError(string error)
        {
            Debug.LogError("Error: " + error);
            errorText.gameObject.SetActive(true);
            errorText.text = error;
        }

        public void HideError()
        {
            errorText.gameObject.SetActive(false);
        }
    }
}
