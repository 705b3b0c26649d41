using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace torneTec.Common.Configuration
{
    /// <summary>
    /// A key that compares executable paths case-insensitively, with mapped drive letters replaced
    /// by their UNC share, so two spellings of the same network file match.
    /// </summary>
    [DefaultProperty("ExecutablePath")]
    internal class ExecutablePathKey : IEquatable<ExecutablePathKey>
    {
        private string executablePath;
        private Uri uri;

        public ExecutablePathKey(string path)
        {
            // A null path leaves both fields null.
            if (path != null)
            {
                // Store the path
                executablePath = GetUNCPath(path.Trim().ToLowerInvariant());
                uri = new Uri(executablePath, UriKind.RelativeOrAbsolute);
            }
        }

        public string ExecutablePath => executablePath;

        /// <summary>
        /// Replaces a mapped drive letter with its network share, for example z:\app\x.exe becomes
        /// \\server\share\app\x.exe. Local drives, relative paths and non-Windows systems return
        /// the input unchanged.
        /// </summary>
        public static string GetUNCPath(string originalPath)
        {
            string result = originalPath;
           
            // Only do anything if we are using Windows
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && (originalPath != null) && Path.IsPathRooted(originalPath))
            {
                // Copy the path to the buffer
                StringBuilder sb = new StringBuilder(NativeMethods.MAX_PATH);
                if (originalPath.Length > 2 && originalPath[1] == ':')
                {
                    char c = originalPath[0];
                    if (c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z')
                    {
                        // only for drive letters do this
                        int sizeReceived = NativeMethods.MAX_PATH;
                        // obtain the UNC path
                        string drive = originalPath.Substring(0, 2);

                        int error = NativeMethods.WNetGetConnection(drive, sb, ref sizeReceived);
                        // ERROR_MORE_DATA reports the needed length in sizeReceived, so the buffer
                        // is enlarged and the call repeated once.
                        if (error == NativeMethods.ERROR_MORE_DATA)
                        {
                             // Build a buffer of the correct size
                             sb.Capacity = sizeReceived;
                             // Get the real size
                             error = NativeMethods.WNetGetConnection(drive, sb, ref sizeReceived);
                        }
                        // If we succeed
                        if (error == NativeMethods.NO_ERROR)
                        {
                            string rest = Path.GetFullPath(originalPath).Substring(Path.GetPathRoot(originalPath).Length);
                            result = Path.Combine(sb.ToString().TrimEnd(), rest);
                        }
                    }
                }
            }
            return result;
        }

        public override string ToString()
        {
            return executablePath;
        }

        #region IEquatable<ExecutablePathKey> Members

        public bool Equals(ExecutablePathKey other)
        {
            // Same object
            bool result = ReferenceEquals(this, other);
            if (false == result)
            {
                // Both null
                result = ((this == null) && (other == null));
            }
            if (false == result)
            {
                // The keys count as equal when their URIs are; a key never equals null.
                result = (other != null) && (uri == other.uri);
            }
            return result;
        }

        #endregion

        #region Custom Comparer for paths


        /// <summary>
        /// Custom comparer to compare paths. 
        /// There is no way to customize a dictionary key, so this comparer is used.
        /// </summary>
        internal class PathComparer : EqualityComparer<ExecutablePathKey>
        {
            public override bool Equals(ExecutablePathKey x, ExecutablePathKey y) => x.Equals(y);

            public override int GetHashCode(ExecutablePathKey obj) =>
                (obj.executablePath == null) ? obj.GetHashCode() : obj.executablePath.GetHashCode();
        }

        #endregion

    }
}
