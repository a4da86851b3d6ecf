/*
 * Drives mod.io sign-in through three sub-screens: email entry, code entry and a signed-in view.
 * Awake wires the buttons, initialises the plugin for a user, then checks whether a session
 * already exists. It shows either the signed-in view or the email step. Logging in mails a code,
 * submitting the code authenticates, and OnAuthed fetches the user name and sets
 * ModIOManager.IsAuthed, which logout clears. Each step passes its Result through
 * ErrorDisplay.CheckResult and stops on failure.
 */
using Cysharp.Threading.Tasks;
using ModIO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static ModIO.ModIOUnityAsync;
using static ModIO.ModIOUnity;

namespace Davigo.ModUploader
{
    public class ModIOAccountScreen : MonoBehaviour, IExit, IEnter
    {
        [SerializeField]
        private TMP_InputField emailInput;

        [SerializeField]
        private TMP_InputField codeInput;

        [SerializeField]
        private Button logInButton;

        [SerializeField]
        private Button submitCodeButton;

        [SerializeField]
        private Button logOutButton;

        [SerializeField]
        private Button emailCodeBackButton;

        [SerializeField]
        private GameObject progressIndicator;

        [SerializeField]
        private GameObject logInSubScreen;

        [SerializeField]
        private GameObject emailCodeSubScreen;

        [SerializeField]
        private GameObject authedSubScreen;

        [SerializeField]
        private TMP_Text authCodeText;

        [SerializeField]
        private TMP_Text authedText;

        /// <summary>
        /// Unity calls Awake without awaiting it, so the session check completes later and the
        /// sub-screens stay as loaded until then.
        /// </summary>
        private async void Awake()
        {
            logInButton.onClick.AddListener(() => AttemptLogIn().Forget());
            submitCodeButton.onClick.AddListener(() => AttemptSubmitCode().Forget());
            logOutButton.onClick.AddListener(AttemptLogOut);
            emailCodeBackButton.onClick.AddListener(StartAuthFlow);
            codeInput.onValueChanged.AddListener((value) =>
            {
                // The code field must hold exactly 5 characters for submit to be enabled; e.g.
                // "1234" keeps it off and "12345" turns it on.
                submitCodeButton.interactable = value.Length == 5;
            });
            
            // Initialize is called first so that the following IsAuthenticated query runs on an
            // initialised plugin.
            Initialize();

            var result = await IsAuthenticated();

            if (result.Succeeded())
            {
                await OnAuthed();
            }
            else
            {
                StartAuthFlow();
            }
        }

        /// <summary>
        /// Shows the back button again when leaving this screen, after Enter hid it.
        /// </summary>
        void IExit.Exit()
        {
            BackButton.Instance.ShowBackButton = true;
        }

        void IEnter.Enter()
        {
            BackButton.Instance.ShowBackButton = false;
        }

        private void AttemptLogOut()
        {
            // Synchronous call; on failure the error is shown and IsAuthed and the sub-screens
            // stay unchanged.
            var result = LogOutCurrentUser();
            if (!ErrorDisplay.Instance.CheckResult(result))
                return;

            ModIOManager.Instance.IsAuthed = false;
            
            StartAuthFlow();
        }

        private void Initialize()
        {
            // Initialises the plugin under a fixed user profile name; a failure is only displayed,
            // and Awake still goes on to the session check.
            var result = InitializeForUser("Goliath");
            ErrorDisplay.Instance.CheckResult(result);
        }

        private void StartAuthFlow()
        {
            logInSubScreen.SetActive(true);
            emailCodeSubScreen.SetActive(false);
            authedSubScreen.SetActive(false);
        }

        private async UniTask AttemptLogIn()
        {
            // The indicator is turned off on both the failure and success paths before any
            // sub-screen change.
            progressIndicator.SetActive(true);
            var result = await RequestAuthenticationEmail(emailInput.text);
            
            if (!ErrorDisplay.Instance.CheckResult(result))
            {
                progressIndicator.SetActive(false);
                return;
            }

            progressIndicator.SetActive(false);

            logInSubScreen.SetActive(false);
            emailCodeSubScreen.SetActive(true);
            authedSubScreen.SetActive(false);
            authCodeText.text = $"An authentication code has been sent to <b>{emailInput.text}</b>";
        }

        private async UniTask AttemptSubmitCode()
        {
            progressIndicator.SetActive(true);

            var submitEmailResult = await SubmitEmailSecurityCode(codeInput.text);

            if (!ErrorDisplay.Instance.CheckResult(submitEmailResult))
            {
                progressIndicator.SetActive(false);
                return;
            }

            // OnAuthed reports its own errors, so the indicator is cleared afterwards whether or
            // not the profile fetch succeeds.
            await OnAuthed();

            progressIndicator.SetActive(false);
        }

        private async UniTask OnAuthed()
        {
            // If fetching the profile fails, the sub-screens and IsAuthed stay as they were, even
            // though the code was accepted.
            var userProfileResult = await GetCurrentUser();

            if (!ErrorDisplay.Instance.CheckResult(userProfileResult.result))
            {
                return;
            }

            authedText.text = $"Signed in as: <b>{userProfileResult.value.username}</b>";
            
            logInSubScreen.SetActive(false);
            emailCodeSubScreen.SetActive(false);
            authedSubScreen.SetActive(true);

            // Set last, only after the profile has loaded and the signed-in view is shown.
            ModIOManager.Instance.IsAuthed = true;
        }
    }
}
