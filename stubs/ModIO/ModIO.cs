// Stand-in for the mod.io plug-in and service: email sign-in and the user's mods, kept under persistentDataPath/mod.io.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

namespace ModIO
{
    public struct Result
    {
        internal const uint NotInitialized = 20001;
        internal const uint NotAuthenticated = 20002;
        internal const uint InvalidEmailAddress = 20003;
        internal const uint InvalidSecurityCode = 20004;
        internal const uint InvalidModDetails = 20005;
        internal const uint ModNotFound = 20006;
        internal const uint FileNotFound = 20007;

        public uint errorCode;
        public string message;

        public bool Succeeded() => errorCode == 0;

        public bool IsInvalidEmailAddress() => errorCode == InvalidEmailAddress;

        public bool IsInvalidSecurityCode() => errorCode == InvalidSecurityCode;
    }

    public class ResultAnd<T>
    {
        public Result result;
        public T value;
    }

    public readonly record struct ModId(long id)
    {
        public static readonly ModId Null = new ModId(0);
    }

    public class UserProfile
    {
        public string username;
    }

    public class ModProfile
    {
        public ModId id;
        public string name;
        public string summary;
        public string logoImage_640x360;
    }

    public class ModPage
    {
        public ModProfile[] modProfiles;
    }

    public class ModProfileDetails
    {
        public string name;
        public string summary;
        public Texture2D logo;
    }

    public class ModfileDetails
    {
        public ModId modId;
        public string directory;
        public string metadata;
    }

    public class CreationToken
    {
    }

    public class ProgressHandle
    {
        public float Progress;
    }

    public enum SortModsBy
    {
        DateSubmitted,
        Name
    }

    public class SearchFilter
    {
        internal int pageSize = 100;
        internal int pageIndex;
        internal SortModsBy sortBy;

        public void SetPageSize(int pageSize) => this.pageSize = pageSize;

        public void SetPageIndex(int pageIndex) => this.pageIndex = pageIndex;

        public void SortBy(SortModsBy category) => sortBy = category;
    }

    public static class ModIOUnity
    {
        private static string userSlot;
        internal static ProgressHandle uploadHandle;
        internal static string pendingEmail;
        internal static string pendingCode;

        internal static string Root => Path.Combine(Application.persistentDataPath, "mod.io");
        internal static string SessionFile => Path.Combine(Root, "users", userSlot, "session.txt");
        internal static string ModsFolder => Directory.CreateDirectory(Path.Combine(Root, "mods")).FullName;

        public static Result InitializeForUser(string userProfileIdentifier)
        {
            userSlot = userProfileIdentifier;
            uploadHandle = null;
            pendingCode = null;
            Directory.CreateDirectory(Path.GetDirectoryName(SessionFile));
            return new Result();
        }

        public static Result LogOutCurrentUser() => Run(() => File.Delete(SessionFile)).result;

        public static CreationToken GenerateCreationToken() => new CreationToken();

        public static ProgressHandle GetCurrentUploadHandle() => uploadHandle;

        public static void DownloadTexture(string logo, Action<ResultAnd<Texture2D>> callback)
        {
            // The logo is read from a local path, and the callback runs before the call returns,
            // whereas the plug-in downloads the image.
            callback(Run(() =>
            {
                var texture = new Texture2D(0, 0);
                Require(File.Exists(logo) && texture.LoadImage(File.ReadAllBytes(logo)), Result.FileNotFound, "The image was not found.");
                return texture;
            }));
        }

        internal static ResultAnd<object> Run(Action call) => Run<object>(() =>
        {
            call();
            return null;
        });

        internal static ResultAnd<T> Run<T>(Func<T> call)
        {
            try
            {
                return new ResultAnd<T> { value = call() };
            }
            catch (Refusal refusal)
            {
                return new ResultAnd<T> { result = refusal.result };
            }
        }

        internal static void Require(bool condition, uint errorCode, string message)
        {
            if (!condition)
                throw new Refusal { result = new Result { errorCode = errorCode, message = message } };
        }

        internal static void RequireInitialized() => Require(userSlot != null, Result.NotInitialized, "The plug-in has not been initialized for a user.");

        internal static string SignedInEmail()
        {
            RequireInitialized();
            Require(File.Exists(SessionFile), Result.NotAuthenticated, "No user is signed in.");
            return File.ReadAllText(SessionFile);
        }

        internal static string Owner(string modFolder) => File.ReadAllText(Path.Combine(modFolder, "owner.txt"));

        private class Refusal : Exception
        {
            public Result result;
        }
    }

    public static class ModIOUnityAsync
    {
        /// <summary>
        /// Each call here has finished before it returns a completed task, whereas the plug-in's
        /// async calls wait on the mod.io service.
        /// </summary>
        public static Task<Result> IsAuthenticated() => Task.FromResult(ModIOUnity.Run(() => ModIOUnity.SignedInEmail()).result);

        public static Task<Result> RequestAuthenticationEmail(string emailaddress)
        {
            return Task.FromResult(ModIOUnity.Run(() =>
            {
                ModIOUnity.RequireInitialized();
                ModIOUnity.Require(Regex.IsMatch(emailaddress, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"), Result.InvalidEmailAddress, "The email address is not valid.");
                ModIOUnity.pendingEmail = emailaddress;
                // The code is made locally, appended to mailbox.txt and logged, whereas the mod.io
                // service emails it to the user.
                ModIOUnity.pendingCode = new string(Enumerable.Range(0, 5).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[Random.Shared.Next(32)]).ToArray());
                var mail = $"{emailaddress} {ModIOUnity.pendingCode}";
                File.AppendAllText(Path.Combine(ModIOUnity.Root, "mailbox.txt"), mail + "\n");
                Debug.Log(mail);
            }).result);
        }

        public static Task<Result> SubmitEmailSecurityCode(string securityCode)
        {
            return Task.FromResult(ModIOUnity.Run(() =>
            {
                ModIOUnity.RequireInitialized();
                // The code is checked against the one held in memory, not by the mod.io service.
                ModIOUnity.Require(securityCode == ModIOUnity.pendingCode, Result.InvalidSecurityCode, "The security code is not valid.");
                File.WriteAllText(ModIOUnity.SessionFile, ModIOUnity.pendingEmail);
                ModIOUnity.pendingCode = null;
            }).result);
        }

        public static Task<ResultAnd<UserProfile>> GetCurrentUser()
        {
            return Task.FromResult(ModIOUnity.Run(() => new UserProfile { username = ModIOUnity.SignedInEmail().Split('@')[0] }));
        }

        public static Task<ResultAnd<ModId>> CreateModProfile(CreationToken token, ModProfileDetails modProfileDetails)
        {
            return Task.FromResult(ModIOUnity.Run(() =>
            {
                var owner = ModIOUnity.SignedInEmail();
                var logo = modProfileDetails.logo?.EncodeToPNG();
                ModIOUnity.Require(!string.IsNullOrEmpty(modProfileDetails.name) && !string.IsNullOrEmpty(modProfileDetails.summary) && logo != null, Result.InvalidModDetails, "A mod needs a name, a summary and a logo.");
                var mods = ModIOUnity.ModsFolder;
                // Ids are counted from the local mods folder, whereas mod.io assigns them on its
                // server.
                var modId = new ModId(Directory.GetDirectories(mods).Length + 1);
                var folder = Directory.CreateDirectory(Path.Combine(mods, modId.id.ToString())).FullName;
                File.WriteAllText(Path.Combine(folder, "owner.txt"), owner);
                File.WriteAllText(Path.Combine(folder, "name.txt"), modProfileDetails.name);
                File.WriteAllText(Path.Combine(folder, "summary.txt"), modProfileDetails.summary);
                File.WriteAllBytes(Path.Combine(folder, "logo.png"), logo);
                return modId;
            }));
        }

        /// <summary>
        /// Zips the directory into the next modfile of the signed-in user's mod, its metadata
        /// beside it.
        /// </summary>
        public static Task<Result> UploadModfile(ModfileDetails modfile)
        {
            return Task.FromResult(ModIOUnity.Run(() =>
            {
                var owner = ModIOUnity.SignedInEmail();
                var folder = Path.Combine(ModIOUnity.ModsFolder, modfile.modId.id.ToString());
                ModIOUnity.Require(Directory.Exists(folder) && ModIOUnity.Owner(folder) == owner, Result.ModNotFound, "The mod is not one of the user's mods.");
                ModIOUnity.Require(Directory.Exists(modfile.directory), Result.FileNotFound, "The modfile's directory was not found.");
                ModIOUnity.uploadHandle = new ProgressHandle();
                var number = Directory.GetFiles(folder, "*.zip").Length + 1;
                // The zip is written to the local mod folder instead of being sent to mod.io.
                ZipFile.CreateFromDirectory(modfile.directory, Path.Combine(folder, $"modfile{number}.zip"));
                File.WriteAllText(Path.Combine(folder, $"modfile{number}.json"), modfile.metadata);
                // Progress jumps straight to 1, unlike the plug-in's handle, which rises while the
                // upload runs.
                ModIOUnity.uploadHandle.Progress = 1;
            }).result);
        }

        public static Task<ResultAnd<ModPage>> GetCurrentUserCreations(SearchFilter filter)
        {
            return Task.FromResult(ModIOUnity.Run(() =>
            {
                var owner = ModIOUnity.SignedInEmail();
                // Mods are read from local folders, not fetched from the mod.io service.
                var profiles = Directory.GetDirectories(ModIOUnity.ModsFolder)
                    .Where(folder => ModIOUnity.Owner(folder) == owner)
                    .Select(folder => new ModProfile
                    {
                        id = new ModId(long.Parse(Path.GetFileName(folder))),
                        name = File.ReadAllText(Path.Combine(folder, "name.txt")),
                        summary = File.ReadAllText(Path.Combine(folder, "summary.txt")),
                        logoImage_640x360 = Path.Combine(folder, "logo.png")
                    });
                var sorted = filter.sortBy == SortModsBy.Name
                    ? profiles.OrderBy(profile => profile.name, StringComparer.OrdinalIgnoreCase)
                    : profiles.OrderBy(profile => profile.id.id);
                var skipped = (int)Math.Min(int.MaxValue, (long)filter.pageIndex * filter.pageSize);
                return new ModPage { modProfiles = sorted.Skip(skipped).Take(filter.pageSize).ToArray() };
            }));
        }
    }
}
