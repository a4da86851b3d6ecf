/*
 * Covers the player as a whole: which elements the first and later frames show or hide, the file
 * dialog that takes a typed path, and quitting. Each test drives a Session with click and type
 * commands and checks the frame text it returns. In that text a shown element appears as its name
 * with a value, and a hidden element does not appear at all.
 */
using System;
using System.IO;
using Xunit;

namespace Davigo.ModUploader.Tests
{
    public class AppTests
    {
        [Fact]
        public void StartShowsOnlyTheLogInViewOfTheAccountScreen()
        {
            using (var session = new Session())
            {
                // A freshly started player opens on the log-in view, so no element of any other
                // view may appear in the frame.
                Assert.Contains("Email: []", session.Frame);
                Assert.Contains("LogInButton: (button)", session.Frame);
                foreach (var hidden in new[] { "BackButton", "ErrorText", "SubmitCodeButton", "AuthedText", "SelectMapButton" })
                    Assert.DoesNotContain(hidden, session.Frame);
            }
        }

        [Fact]
        public void NavigationShowsTheBackButtonAndANewScreenHidesTheError()
        {
            using (var session = new Session(signedIn: true))
            {
                // An unreadable file in the maps folder gives the select-map screen an ErrorText
                // to show, so leaving that screen can prove the error is cleared.
                File.WriteAllText(Path.Combine(Garnevio.Govigedit.AppPaths.GetCustomMapsDirectoryPath(), "broken.govimap"), "not a zip");

                var selectMap = session.Run("click UploadNewMap");
                Assert.Contains("SelectMapButton", selectMap);
                Assert.Contains("BackButton: (button)", selectMap);
                Assert.Contains("ErrorText: ", selectMap);

                var account = session.Run("click BackButton");
                Assert.Contains("AuthedText", account);
                Assert.DoesNotContain("BackButton", account);
                Assert.DoesNotContain("ErrorText", account);

                var selectExisting = session.Run("click UpdateExistingMap");
                Assert.Contains("BackButton: (button)", selectExisting);
                Assert.Contains("SubmitButton", selectExisting);
                Assert.DoesNotContain("SelectMapButton", selectExisting);
            }
        }

        [Fact]
        public void FileDialogTakesATypedPathAndAnEmptyLineCancels()
        {
            using (var session = new Session(signedIn: true))
            {
                var map = session.MakeMap("mine.govimap");
                var dialog = new StringWriter();
                // Console output is captured so the dialog's prompt can be checked;
                // Session.Dispose puts the original writer back.
                Console.SetOut(dialog);
                // Two lines are queued: the file name answers the first dialog, and the empty line
                // cancels the second, which must leave MapFile as it was.
                Console.SetIn(new StringReader("mine.govimap\n\n"));

                Assert.Contains($"MapFile: [{map}]", session.Run("click UploadNewMap", "click SelectMapButton"));
                Assert.Contains("mine.govimap", dialog.ToString());
                Assert.Contains($"MapFile: [{map}]", session.Run("click SelectMapButton"));
            }
        }

        [Fact]
        public void QuitButtonEndsTheProgram()
        {
            // With start: false the config folder is set up but no player is started, so Main runs
            // on its own.
            using (new Session(start: false))
            {
                Console.SetIn(new StringReader("click QuitButton\ntype Email late@example.com\n"));
                Player.Main();
                // The line after the quit command must still be unread, which shows that Main
                // stops reading input once QuitButton is clicked.
                Assert.Equal("type Email late@example.com", Console.In.ReadLine());
            }
        }
    }
}
