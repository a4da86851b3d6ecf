/*
 * Runs the uploader's UI as a console program. The constructor builds the whole scene under one
 * root that is kept inactive, fills the components' serialized fields by reflection through Wire,
 * and only then activates the root. Main prints a first frame, then reads one command per line and
 * hands it to Run, until input ends or Application.quitting fires. Run clicks a button or types
 * into an input field, found by name, logs any failure instead of stopping, and then calls Frame.
 * Frame runs Update on awake behaviours and prints a line for each text, input, button, image or
 * slider.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Davigo.ModUploader
{
    /// <summary>
    /// Does the engine player's part: builds the scene as its scene file would, runs frames and
    /// takes the user's commands.
    /// </summary>
    public class Player
    {
        private readonly GameObject root;
        private readonly GameObject mapItemPrefab;

        public static void Main()
        {
            var quit = false;
            // Application.Quit raises quitting, which ends the loop before the next line is read;
            // the frame for the current command has already been written by then.
            Application.quitting += () => quit = true;
            var player = new Player();
            Console.Write(player.Frame());

            string command;
            while (!quit && (command = Console.ReadLine()) != null)
            {
                Console.Write(player.Run(command));
            }

            player.Destroy();
        }

        public Player()
        {
            root = new GameObject("Scene");
            // The root stays inactive while objects are made and wired, and is activated only at
            // the end of the constructor, so the components find their serialized fields already
            // set when they wake, as after a scene load.
            root.SetActive(false);

            Make("ModIOManager", root, typeof(ModIOManager));
            var errorDisplay = Make("ErrorDisplay", root, typeof(ErrorDisplay));
            Wire(errorDisplay, "errorText", Make("ErrorText", errorDisplay, typeof(TMP_Text)));
            Make("BackButton", root, typeof(Button), typeof(BackButton));
            Make("QuitButton", root, typeof(Button), typeof(QuitButton));
            var screens = Make("Screens", root, typeof(AppScreenController));

            var account = Screen("AccountScreen", screens, ScreenType.Account, typeof(ModIOAccountScreen));
            var logIn = Make("LogIn", account);
            var emailCode = Make("EmailCode", account);
            var authed = Make("Authed", account);
            // The arguments after the target alternate field name and value. SubmitCodeButton
            // starts disabled, so a click on it is refused until something makes it interactable.
            Wire(account, "logInSubScreen", logIn, "emailCodeSubScreen", emailCode, "authedSubScreen", authed,
                "emailInput", Make("Email", logIn, typeof(TMP_InputField)),
                "logInButton", Make("LogInButton", logIn, typeof(Button)),
                "authCodeText", Make("AuthCodeText", emailCode, typeof(TMP_Text)),
                "codeInput", Make("Code", emailCode, typeof(TMP_InputField)),
                "submitCodeButton", Disabled(Make("SubmitCodeButton", emailCode, typeof(Button))),
                "emailCodeBackButton", Make("EmailCodeBackButton", emailCode, typeof(Button)),
                "authedText", Make("AuthedText", authed, typeof(TMP_Text)),
                "logOutButton", Make("LogOutButton", authed, typeof(Button)),
                "progressIndicator", Make("ProgressIndicator", account));
            // These two buttons sit inside Authed. Their MoveToScreen fields are wired near the
            // end of the constructor, once the SelectMap screen exists to supply NewModMode.
            var uploadNewMap = Make("UploadNewMap", authed, typeof(Button), typeof(MoveToScreen));
            var updateExistingMap = Make("UpdateExistingMap", authed, typeof(Button), typeof(MoveToScreen));

            // The prefab is made with no parent, so it stays outside root. It never shows in a
            // frame or to Find, and both list screens share it as their mapUIPrefab.
            mapItemPrefab = new GameObject("MapItem", typeof(Button), typeof(SelectableListItem), typeof(ExistingMapUI));
            Wire(mapItemPrefab, "title", Make("Title", mapItemPrefab, typeof(TMP_Text)),
                "summary", Make("Summary", mapItemPrefab, typeof(TMP_Text)),
                "previewImage", Make("Preview", mapItemPrefab, typeof(RawImage)));

            var selectMap = Screen("SelectMapScreen", screens, ScreenType.SelectMap, typeof(SelectMapScreen));
            Wire(selectMap, "mapFileInput", Make("MapFile", selectMap, typeof(TMP_InputField)),
                "selectMapButton", Make("SelectMapButton", selectMap, typeof(Button)),
                "submitButton", Disabled(Make("SubmitButton", selectMap, typeof(Button))),
                "spinner", Make("Spinner", selectMap), "mapUIPrefab", mapItemPrefab);
            Make("List", selectMap, typeof(SelectableList));

            var preview = Screen("PreviewScreen", screens, ScreenType.PreviewMap, typeof(PreviewScreen));
            Wire(preview, "titleInput", Make("TitleInput", preview, typeof(TMP_InputField)),
                "descriptionInput", Make("DescriptionInput", preview, typeof(TMP_InputField)),
                "previewImage", Make("PreviewImage", preview, typeof(RawImage)),
                "uploadButton", Make("UploadButton", preview, typeof(Button)),
                "defaultPreviewTexture", new Texture2D(1, 1));

            var progress = Screen("ProgressScreen", screens, ScreenType.ProgressBar, typeof(ProgressScreen));
            Wire(progress, "statusText", Make("StatusText", progress, typeof(TMP_Text)),
                "progressBarSlider", Make("ProgressBar", progress, typeof(Slider)),
                "returnToMenuButton", Make("ReturnToMenuButton", progress, typeof(Button)));

            var selectExisting = Screen("SelectExistingMapScreen", screens, ScreenType.SelectExistingMap, typeof(SelectExistingMapScreen));
            // Both list screens have children named SubmitButton, Spinner and List, so `click
            // SubmitButton 2` reaches the second submit button that Find meets.
            Wire(selectExisting, "submitButton", Make("SubmitButton", selectExisting, typeof(Button)),
                "spinner", Make("Spinner", selectExisting), "mapUIPrefab", mapItemPrefab);
            Make("List", selectExisting, typeof(SelectableList));

            var onNewMap = new UnityEvent();
            onNewMap.AddListener(selectMap.GetComponent<SelectMapScreen>().NewModMode);
            Wire(uploadNewMap, "screenType", ScreenType.SelectMap, "onSwitchScreen", onNewMap);
            // The update button gets an event with no listeners.
            Wire(updateExistingMap, "screenType", ScreenType.SelectExistingMap, "onSwitchScreen", new UnityEvent());

            root.SetActive(true);
        }

        /// <summary>
        /// Runs one command, `click NAME [N]` or `type NAME TEXT`, then a frame; a blank line
        /// runs just the frame.
        /// </summary>
        public string Run(string command)
        {
            // The command splits into at most three parts, so typed text keeps its spaces: `type
            // TitleInput My first map` gives type, TitleInput and "My first map". A blank line
            // gives one empty word and matches no branch.
            var words = command.Split(' ', 3);
            try
            {
                if (words[0] == "click")
                {
                    // N counts from 1 among buttons with the same name. A missing name, a missing
                    // word or a bad number throws here and is logged below.
                    var button = Find<Button>(words[1], words.Length > 2 ? int.Parse(words[2]) : 1);
                    // A disabled button refuses the click, as it would on screen.
                    if (!button.interactable)
                        throw new InvalidOperationException($"{button.name} is not interactable.");
                    button.onClick.Invoke();
                }
                else if (words[0] == "type")
                {
                    // `type NAME` with no text empties the field; the stub field raises
                    // onValueChanged only when its text changes.
                    Find<TMP_InputField>(words[1], 1).text = words.Length > 2 ? words[2] : "";
                }
                else if (words[0] != "")
                {
                    throw new ArgumentException($"Unknown command: {command}");
                }
            }
            catch (Exception e)
            {
                // Failures go to standard error and the loop goes on, and the frame is still
                // drawn.
                Debug.LogException(e);
            }

            return Frame();
        }

        /// <summary>
        /// Calls Update on the awake behaviours, then shows the active UI one line an object.
        /// </summary>
        public string Frame()
        {
            // Update runs first, so the printed frame shows what this frame's Update calls
            // changed.
            foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>().Where(behaviour => behaviour.awake))
            {
                behaviour.Call("Update");
            }

            var frame = new StringBuilder();
            // Components are collected again after Update, so objects added during it show up. For
            // example, the disabled submit button prints `SubmitCodeButton: (button, disabled)`.
            foreach (var component in root.GetComponentsInChildren<MonoBehaviour>())
            {
                var line = component switch
                {
                    TMP_Text label => label.text,
                    TMP_InputField input => $"[{input.text}]",
                    Button button => button.interactable ? "(button)" : "(button, disabled)",
                    RawImage image => image.texture == null ? "(no image)" : $"(image {image.texture.width}x{image.texture.height})",
                    Slider slider => $"(slider {slider.value})",
                    _ => null
                };
                if (line != null)
                    frame.AppendLine($"{component.name}: {line}");
            }

            // The trailing blank line marks the end of one frame.
            return frame.AppendLine().ToString();
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(root);
            UnityEngine.Object.Destroy(mapItemPrefab);
        }

        private T Find<T>(string name, int index) where T : Component
        {
            // Takes the index-th match, counting from 1. An index of 0 or below, or one past the
            // last match, makes ElementAtOrDefault return null, which leads to the
            // ArgumentException.
            return root.GetComponentsInChildren<T>().Where(component => component.name == name).ElementAtOrDefault(index - 1)
                   ?? throw new ArgumentException($"No active {typeof(T).Name} named {name} ({index}).");
        }

        private static GameObject Screen(string name, GameObject screens, ScreenType screenType, Type screenComponent)
        {
            var screen = Make(name, screens, typeof(AppScreen), screenComponent);
            // Wire sets screenType on every component of the screen that declares the field.
            Wire(screen, "screenType", screenType);
            return screen;
        }

        private static GameObject Make(string name, GameObject parent, params Type[] components)
        {
            var gameObject = new GameObject(name, components);
            gameObject.transform.parent = parent.transform;
            return gameObject;
        }

        private static GameObject Disabled(GameObject button)
        {
            button.GetComponent<Button>().interactable = false;
            return button;
        }

        /// <summary>
        /// Sets serialized fields by name, as the scene loader does; a game object given for a
        /// component field stands for its component of that type.
        /// </summary>
        private static void Wire(GameObject target, params object[] fieldsAndValues)
        {
            for (var i = 0; i < fieldsAndValues.Length; i += 2)
            {
                // Every component that declares a non-public instance field of that name gets the
                // value, so one pair can set several components. Private fields of base classes
                // are not found, and a name that no component has is skipped without error.
                foreach (var component in target.components)
                {
                    var field = component.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field == null)
                        continue;

                    var value = fieldsAndValues[i + 1];
                    // A game object given for a non-GameObject field is swapped for its component
                    // of the field's type, or null if it has none; for example, Email given for
                    // emailInput becomes its TMP_InputField.
                    if (value is GameObject gameObject && field.FieldType != typeof(GameObject))
                        value = gameObject.GetComponent(field.FieldType);
                    field.SetValue(component, value);
                }
            }
        }
    }
}
