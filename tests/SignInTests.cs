/*
 * Checks email sign-in: asking for a code, the checks on the code's length and value, going back
 * to the email view, and keeping the sign-in across a restart until logout. Codes are read from
 * the mailbox file through Session.MailedCode.
 */
using System.IO;
using Xunit;

namespace Davigo.ModUploader.Tests
{
    public class SignInTests
    {
        [Fact]
        public void RequestingACodeMailsItAndAMalformedAddressIsRefused()
        {
            using (var session = new Session())
            {
                var refused = session.Run("type Email not-an-address", "click LogInButton");
                // Errors show as digits, a colon and the message, and any digits are accepted.
                Assert.Matches(@"ErrorText: \d+: Invalid email address\.", refused);
                Assert.Contains("LogInButton", refused);

                var sent = session.Run("type Email a.user@example.com", "click LogInButton");
                Assert.Contains("AuthCodeText: An authentication code has been sent to <b>a.user@example.com</b>", sent);
                Assert.DoesNotContain("LogInButton", sent);
                // A mailed code has five characters.
                Assert.Equal(5, session.MailedCode.Length);
                Assert.StartsWith("a.user@example.com ", File.ReadAllText(Path.Combine(session.Store, "mailbox.txt")));
            }
        }

        [Fact]
        public void OnlyTheMailedCodeSignsIn()
        {
            using (var session = new Session())
            {
                session.Run("type Email a.user@example.com", "click LogInButton");

                // Four characters keep SubmitCodeButton disabled and five enable it, whatever the
                // value; a wrong five-character code is refused only on click.
                Assert.Contains("SubmitCodeButton: (button, disabled)", session.Run("type Code 0000"));
                Assert.Contains("SubmitCodeButton: (button)", session.Run("type Code 00000"));
                Assert.Matches(@"ErrorText: \d+: Invalid security code\.", session.Run("click SubmitCodeButton"));

                var authed = session.Run($"type Code {session.MailedCode}", "click SubmitCodeButton");
                // The signed-in label shows the part of the address before the @.
                Assert.Contains("AuthedText: Signed in as: <b>a.user</b>", authed);
                Assert.DoesNotContain("ErrorText", authed);
            }
        }

        [Fact]
        public void EmailCodeBackButtonReturnsToLogIn()
        {
            using (var session = new Session())
            {
                session.Run("type Email a.user@example.com", "click LogInButton");

                var logIn = session.Run("click EmailCodeBackButton");
                Assert.Contains("LogInButton", logIn);
                Assert.DoesNotContain("AuthCodeText", logIn);
            }
        }

        [Fact]
        public void SignInSurvivesARestartUntilLogOut()
        {
            using (var session = new Session(signedIn: true))
            {
                // A new player built over the same config folder starts out signed in.
                session.Restart();
                Assert.Contains("AuthedText: Signed in as: <b>a.user</b>", session.Frame);

                Assert.Contains("LogInButton", session.Run("click LogOutButton"));
                session.Restart();
                Assert.Contains("LogInButton", session.Frame);
                Assert.DoesNotContain("AuthedText", session.Frame);
            }
        }
    }
}
