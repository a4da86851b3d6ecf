/*
 * Checks the update-existing-map screen, which lists only the signed-in user's pages, ordered by
 * title. Clicking a page toggles its selection, and submitting uploads a new file to the chosen
 * page. Every test starts from WithPages, which leaves pages of two users in the store.
 */
using System.IO;
using Xunit;

namespace Davigo.ModUploader.Tests
{
    public class ExistingMapTests
    {
        /// <summary>
        /// a.user's pages Zeta and Alpha, with b.user's page Middle made between them.
        /// </summary>
        private static Session WithPages()
        {
            var session = new Session(signedIn: true);
            session.UploadPage("Zeta");
            session.Run("click LogOutButton");
            session.SignIn("b.user@example.com");
            session.UploadPage("Middle");
            session.Run("click LogOutButton");
            session.SignIn("a.user@example.com");
            session.UploadPage("Alpha");
            return session;
        }

        [Fact]
        public void UpdateExistingMapListsTheUsersPagesByName()
        {
            using (var session = WithPages())
            {
                var frame = session.Run("click UpdateExistingMap");
                // Alpha was made after Zeta but must be listed first, so the list is ordered by
                // title and not by creation.
                Assert.Matches(@"Title: Alpha\nSummary: Two towers\nPreview: \(image 4x3\)\n(.*\n)*Title: Zeta\n", frame);
                Assert.DoesNotContain("Middle", frame);
                Assert.Contains("SubmitButton: (button, disabled)", frame);
            }
        }

        [Fact]
        public void ClickingAPageTogglesItsSelection()
        {
            using (var session = WithPages())
            {
                session.Run("click UpdateExistingMap");

                Assert.Contains("SubmitButton: (button)", session.Run("click MapItem 1"));
                // A second click on the same item clears the selection and disables SubmitButton
                // again.
                Assert.Contains("SubmitButton: (button, disabled)", session.Run("click MapItem 1"));
            }
        }

        [Fact]
        public void SubmittingAPageUploadsANewFileToIt()
        {
            using (var session = WithPages())
            {
                var map = session.MakeMap("arena.govimap");
                session.Run("click UpdateExistingMap", "click MapItem 1", "click SubmitButton");
                // Going back after choosing a page returns to the page list, not to the list of
                // local maps.
                var back = session.Run("click BackButton");
                Assert.Contains("Title: Alpha", back);
                Assert.DoesNotContain("SelectMapButton", back);

                session.Run("click MapItem 1", "click SubmitButton", $"type MapFile {map}");
                Assert.Contains("StatusText: Upload complete!", session.Run("click SubmitButton"));
                var mods = Path.Combine(session.Store, "mods");
                // Alpha is the third page made (Zeta 1, Middle 2, Alpha 3) and already holds
                // modfile1 from WithPages. The new upload is therefore modfile2 in folder 3, and
                // no fourth page may appear.
                Assert.True(File.Exists(Path.Combine(mods, "3", "modfile2.zip")));
                Assert.Equal(3, Directory.GetDirectories(mods).Length);
            }
        }
    }
}
