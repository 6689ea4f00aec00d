/*
 * Extends the plain file storage so that folders and files it creates end up open to every user.
 * Before each write it creates any missing parent folder and grants the world group inheritable
 * full control on it. After a write that produced a new file, it grants the same right on that
 * file. Files and folders that already existed keep their access lists. A separate probe creates a
 * folder, then writes, reads back and deletes a test file there, returning false instead of
 * throwing. On Unix platforms no rights are changed.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Pridelio.ActivationTool.Core
{
    public class AccessibleFileStorage : FileStorage
    {
        public override void WriteAllBytes(string path, byte[] bytes)
        {
            EnsureDirectoryExistence(path, true);

            // Existence must be checked before the base write, because afterwards the file always
            // exists and a new file could no longer be told from an overwritten one.
            var created = false;
            var fileInfo = new FileInfo(path);
            if (!fileInfo.Exists)
            {
                created = true;
            }

            base.WriteAllBytes(path, bytes);

            if (created)
            {
                // FileInfo caches its state from the earlier check, so without Refresh it would
                // still report the file as missing and no rule would be added.
                fileInfo.Refresh();
                if (fileInfo.Exists)
                {
                    AllowFullControlToEveryone(fileInfo);
                }
            }
        }

        public override void WriteAllText(string path, string contents)
        {
            // Same steps as WriteAllBytes: only a file this call creates gets the full-control
            // rule.
            EnsureDirectoryExistence(path, true);
            var created = false;
            var fileInfo = new FileInfo(path);
            if (!fileInfo.Exists)
            {
                created = true;
            }
            
            base.WriteAllText(path, contents);

            if (created)
            {
                fileInfo.Refresh();
                if (fileInfo.Exists)
                {
                    AllowFullControlToEveryone(fileInfo);
                }
            }
        }

        public virtual bool CreateDirectoryAndCheckAccessRights(string directoryPath)
        {
            return CreateDirectoryAndCheckAccessRights(directoryPath, false);
        }

        public virtual bool CreateDirectoryForFileAndCheckDirectoryAccessRights(string filePath)
        {
            return CreateDirectoryAndCheckAccessRights(filePath, true);
        }
            
        /// <summary>
        /// True only when folder creation and the write, read and delete of permissions.test all
        /// succeed; any exception, such as denied access, gives false. With isFile true, the folder
        /// probed is the one holding the given file.
        /// </summary>
        private bool CreateDirectoryAndCheckAccessRights(string path, bool isFile)
        {
            bool result;
            try
            {
                EnsureDirectoryExistence(path, isFile);
                var directoryPath = isFile ? new FileInfo(path).DirectoryName : path;
                var fullPath = Path.Combine(directoryPath, "permissions.test");
                File.WriteAllText(fullPath, "test");
                File.ReadAllText(fullPath);
                // If this delete fails, the test file stays behind and the result is still false.
                File.Delete(fullPath);
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Only a folder this call creates gets the rule. Create also makes missing ancestors, but
        /// only the deepest folder receives the rule directly.
        /// </summary>
        protected virtual void EnsureDirectoryExistence(string path, bool isFile)
        {
            DirectoryInfo directory;
            
            if (isFile)
            {
                var fileInfo = new FileInfo(path);
                directory = new DirectoryInfo(fileInfo.DirectoryName);
            }
            else
            {
                directory = new DirectoryInfo(path);
            }

            if (!directory.Exists)
            {
                directory.Create();
                AllowFullControlToEveryone(directory);
            }
        }

        private void AllowFullControlToEveryone(DirectoryInfo directory)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) return; // Mono has no access-control lists: the folder keeps the rights its folder gives
            var directorySecurity = directory.GetAccessControl();
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // The two inheritance flags pass the rule down to subfolders and files later placed
            // here, while PropagationFlags.None keeps it on the folder itself as well.
            var accessRule = new FileSystemAccessRule(sid,
            FileSystemRights.FullControl,
            InheritanceFlags.ContainerInherit |
            InheritanceFlags.ObjectInherit,
            PropagationFlags.None,
            AccessControlType.Allow);
            directorySecurity.AddAccessRule(accessRule);
            directory.SetAccessControl(directorySecurity);
        }

        private void AllowFullControlToEveryone(FileInfo file)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix) return; // Mono has no access-control lists: the file keeps the rights its folder gives
            var fileSecurity = file.GetAccessControl();
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            // A file has no children, so this rule carries no inheritance flags.
            var accessRule = new FileSystemAccessRule(sid, FileSystemRights.FullControl, AccessControlType.Allow);
            fileSecurity.AddAccessRule(accessRule);
            file.SetAccessControl(fileSecurity);
        }
    }
}
