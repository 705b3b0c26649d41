/*
 * Finds a product's configuration and derives its per-user, common, log, temp and work folders
 * from it. Construction finds the running executable or takes a given path, reads
 * <exe>.Configuration.xml, and follows its InstallationSetInfoPath to an installation-set file.
 * That file supplies the release GUID, versions, product root and extensions; OS folders are then
 * read and combined into paths, all under objectLock. The first accessor built through Initialize
 * becomes the process default. Errors become ConfigurationException, thrown only once
 * isInitialized is set and otherwise just kept in lastException. Settings readers and writers are
 * created lazily.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Diagnostics;


namespace torneTec.Common.Configuration
{
    [ComVisible(true)]
    [Guid("B5A59AAB-BA67-4573-9FA1-1715A9CB0EE1")]
    [ProgId("torneTec.Common.Configuration.EnvironmentAccessor")]
    [ClassInterface(ClassInterfaceType.None)]
    public class EnvironmentAccessor : IEnvironmentAccessor3, IEnvironmentAccessor2, IEnvironmentAccessor, IDisposable
    {
        /// <summary>
        /// None only combines the path, Create also makes the directory, and CheckExistence reports
        /// an error through ThrowException when the directory is missing.
        /// </summary>
        private enum PathConstraints : int { None, Create, CheckExistence }

        /// <summary>
        /// This suffix is appended to a base name, so "Tool" gives "Tool.Configuration.xml" and the
        /// torneTec part gives "torneTec.Configuration.xml".
        /// </summary>
        private const string ConfigurationFileName = ".Configuration.xml";

        /// <summary>
        /// This lock guards defaultEnvironmentAccessor and is separate from each instance's
        /// objectLock.
        /// </summary>
        private static readonly object DefaultEnvironmentAccessorLock = new object();

        /// <summary>
        /// Set once by the first Initialize that completes, and read by
        /// GetDefaultEnvironmentAccessor.
        /// </summary>
        private static EnvironmentAccessor defaultEnvironmentAccessor;

        /// <summary>
        /// These are instance fields because SetLinuxParts lower-cases them for each accessor on
        /// Linux.
        /// </summary>
        private string torneTecPart = "torneTec";
        private string logPart = "Log";
        /// <summary>
        /// These are static, so every accessor shares them, and FillOsPaths overwrites them on each
        /// initialization.
        /// </summary>
        private static string folderCsidlLocalAppData;
        private static string folderCsidlCmnAppData;
        /// <summary>
        /// Made once per process on Linux and then kept, so every accessor in the process uses the
        /// same temp folder suffix.
        /// </summary>
        private static string randomPart;
        /// <summary>
        /// Guards initialization, re-targeting through SetExecutablePath, and the lazy creation of
        /// the settings objects.
        /// </summary>
        private readonly object objectLock = new object();
        private readonly ProductExtensions productExtensions = new ProductExtensions();

        private IReadSettings readSettings;
        private IReadSettingsGlobal readSettingsGlobal;
        private IWriteSettings writeSettings;

        private string folderTempDirectory;

        private string releaseGuid;
        private string onlineHelpPath;
        private string productName;
        private string executableDirectory;
        private string applicationSettingsPath;
        private string commonApplicationSettingsPath;
        private string commonGlobalSettingsPath;
        private string executableName;
        private string executablePath;
        private string installationSetPath;
        private string tempPath;
        private string pythonVersion;
        private string toolVersion;
        private string userWorkFolder;
        private string logPath;
        private string productRoot;

        /// <summary>
        /// Besides marking completion, this flag decides whether ThrowException actually throws.
        /// </summary>
        private bool isInitialized;
        /// <summary>
        /// The product name as used in folder names: unchanged on Windows, lower-cased on Linux,
        /// and left unset on other platforms.
        /// </summary>
        private string productPart;

        /// <summary>
        /// The most recent error from ThrowException, kept even when it was not thrown. The shown
        /// code never clears it.
        /// </summary>
        private ConfigurationException lastException;

        /// <summary>
        /// Connects the resolver of the companion interface assembly once per process.
        /// </summary>
        static EnvironmentAccessor()
        {
            // The instance is not stored; the static handler stays attached through the event
            // subscription alone.
            new AssemblyResolver();
        }

        /// <summary>
        /// Same as passing true, so the application settings and temp folders are created when
        /// missing.
        /// </summary>
        public EnvironmentAccessor() : this(true)
        {
        }

        /// <summary>
        /// Runs the full discovery from the current process's own module path.
        /// </summary>
        public EnvironmentAccessor(bool createDirectoriesAutomatically)
        {
            CreateDirectoriesAutomatically = createDirectoriesAutomatically;
            SetLinuxParts();
            Initialize();
        }

        /// <summary>
        /// Builds from a given executable path and skips Initialize, so this accessor never becomes
        /// the default, and its configuration file must sit beside that executable.
        /// </summary>
        public EnvironmentAccessor(string exePath)
        {
            CreateDirectoriesAutomatically = true;
            SetLinuxParts();
            this.SetExecutablePath(exePath);
        }

        /// <summary>
        /// On Linux, folder parts are lower-cased and the process-wide temp suffix is made.
        /// </summary>
        private void SetLinuxParts()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                torneTecPart = torneTecPart.ToLowerInvariant();
                logPart = logPart.ToLowerInvariant();

                if (string.IsNullOrEmpty(randomPart))
                {
                    // GetRandomFileName gives eight characters, a dot and three more; Remove(8)
                    // keeps the first eight.
                    randomPart = Path.GetRandomFileName().Remove(8);
                }
            }
        }

        /// <summary>
        /// When no default exists yet, the new accessor's Initialize registers itself as the
        /// default before this returns. This works because the same thread can re-enter
        /// DefaultEnvironmentAccessorLock.
        /// </summary>
        internal static EnvironmentAccessor GetDefaultEnvironmentAccessor()
        {
            lock (DefaultEnvironmentAccessorLock)
            {
                if (null == defaultEnvironmentAccessor)
                {
                    return new EnvironmentAccessor();
                }
                else
                {
                    return defaultEnvironmentAccessor;
                }
            }
        }

        /// <summary>
        /// Set only in constructors, this decides whether the application settings folder and the
        /// temp folder are created.
        /// </summary>
        internal bool CreateDirectoriesAutomatically
        {
            get;
        }

        /// <summary>
        /// This and the other paths stay null until FillEnvironmentPaths runs on a valid
        /// configuration.
        /// </summary>
        public string ApplicationSettingsPath => applicationSettingsPath;

        public string CommonApplicationSettingsPath => commonApplicationSettingsPath;

        public string CommonGlobalSettingsPath => commonGlobalSettingsPath;

        public string ExecutableName => executableName;

        public string ExecutablePath
        {
            get
            {
                return this.executablePath;
            }
            set
            {
                this.SetExecutablePath(value);
            }
        }

        public string InstallationSetPath => installationSetPath;

        /// <summary>
        /// The temp folder is recreated on each read if it has been removed, but only when
        /// automatic creation is on. A null tempPath is returned as is.
        /// </summary>
        public string TempPath
        {
            get
            {
                if (!Directory.Exists(tempPath)
                    && CreateDirectoriesAutomatically)
                    CreateDirectory(tempPath);

                return tempPath;
            }
        }

        public string PythonVersion => pythonVersion;

        public string ToolVersion => toolVersion;

        public string ProductName => productName;

        public string InstallationGuid => releaseGuid;

        public string OnlineHelpPath => onlineHelpPath;

        public string ProductRoot => productRoot;

        /// <summary>
        /// Checks if all paths could be determined.
        /// </summary>
        /// <returns>True if the configuration is complete and initialized.</returns>
        public bool IsConfigurationValid()
        {
            return IsConfigurationValidInternal() && isInitialized;
        }

        /// <summary>
        /// Unlike IsConfigurationValid, this rethrows the last recorded error, including one that
        /// was only recorded during construction.
        /// </summary>
        public bool IsConfigurationValidEx()
        {
            if (null != lastException)
                throw lastException;

            return IsConfigurationValid();
        }

        /// <summary>
        /// Checks that installation GUID, product name and installation set path are known.
        /// </summary>
        public bool IsConfigurationValidInternal()
        {
            return (!string.IsNullOrEmpty(releaseGuid)) && (!string.IsNullOrEmpty(productName)) && (!string.IsNullOrEmpty(installationSetPath));
        }

        public IReadSettings ReadSettings
        {
            get
            {
                // Double-checked locking: the second check stops two threads from both creating
                // an instance.
                if (null == readSettings)
                {
                    lock (objectLock)
                    {
                        if (null == readSettings)
                        {
                            readSettings = new ReadSettings(this);
                        }
                    }
                }
                return readSettings;
            }
        }

        /// <summary>
        /// Uses the same double-checked creation as ReadSettings and shares objectLock with it.
        /// </summary>
        public IReadSettingsGlobal ReadSettingsGlobal
        {
            get
            {
                if (null == readSettingsGlobal)
                {
                    lock (objectLock)
                    {
                        if (null == readSettingsGlobal)
                        {
                            readSettingsGlobal = new ReadSettingsGlobal(this);
                        }
                    }
                }
                return readSettingsGlobal;
            }
        }

        /// <summary>
        /// Uses the same double-checked creation as ReadSettings, so at most one writer exists per
        /// accessor.
        /// </summary>
        public IWriteSettings WriteSettings
        {
            get
            {
                if (null == writeSettings)
                {
                    lock (objectLock)
                    {
                        if (null == writeSettings)
                        {
                            writeSettings = new WriteSettings(this);
                        }
                    }
                }
                return writeSettings;
            }
        }

        public string UserWorkFolder => userWorkFolder;

        public string LogPath => logPath;

        /// <summary>
        /// This and the version properties below come from the InstallationSetInstance attributes
        /// and are null when an attribute is absent.
        /// </summary>
        public string Release
        {
            get;
            private set;
        }

        public string MajorVersion
        {
            get;
            private set;
        }

        public string MinorVersion
        {
            get;
            private set;
        }

        public string MaintenanceVersion
        {
            get;
            private set;
        }

        public string BuildVersion
        {
            get;
            private set;
        }

        public IProductExtensions ProductExtensions => productExtensions;

        /// <summary>
        /// Re-targets the accessor to another executable and rebuilds its paths, returning the
        /// previous path, which is null for a new accessor.
        /// </summary>
        public string SetExecutablePath(string newExecutablePath)
        {
            string oldExecutablePath = executablePath;
            lock (objectLock)
            {
                // GetFullPath makes relative input absolute against the current directory, and a
                // null path throws before any state changes.
                executablePath = Path.GetFullPath(newExecutablePath);
                // Extensions from the previous installation-set file are cleared;
                // ReadConfigurationFile adds the current ones again.
                productExtensions.Clear();
                executableName = GetExecutableName();
                executableDirectory = Path.GetDirectoryName(executablePath);
                if (null != executableDirectory)
                {
                    // Only the file beside the executable is tried here, so C:\Apps\Tool.exe uses
                    // C:\Apps\Tool.Configuration.xml; the fallbacks of GetConfigurationFilePath do
                    // not apply.
                    string configurationFilePath = Path.Combine(executableDirectory, Path.GetFileNameWithoutExtension(executableName) + ConfigurationFileName);

                    if (!File.Exists(configurationFilePath))
                    {
                        ThrowException(string.Format("File {0} not found.", configurationFilePath), typeof(FileNotFoundException));
                    }
                    ReadConfigurationFile(configurationFilePath);
                }
                FillOsPaths();
                FillEnvironmentPaths();
                isInitialized = true;
                IsConfigurationValidInternal();
            }
            return oldExecutablePath;
        }

        /// <summary>
        /// Null or empty paths are ignored. IO, access and argument errors are logged and rethrown
        /// unchanged, while other exception types propagate without logging.
        /// </summary>
        private static void CreateDirectory(string directory)
        {
            Exception resultException = null;
            if (!string.IsNullOrEmpty(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch (IOException e)
                {
                    resultException = e;
                }
                catch (UnauthorizedAccessException e)
                {
                    resultException = e;
                }
                catch (ArgumentException e)
                {
                    resultException = e;
                }
            }
            if (null != resultException)
            {
                ErrorLogger.LogError(resultException);
                throw resultException;
            }
        }

        /// <summary>
        /// isInitialized is checked again under objectLock, so concurrent callers fill the state
        /// once. The order matters: the executable name picks the configuration file, the file
        /// supplies the GUID and product name, and FillEnvironmentPaths needs these together with
        /// the OS folders.
        /// </summary>
        private void Initialize()
        {
            if (!isInitialized)
            {
                lock (objectLock)
                {
                    if (!isInitialized)
                    {
                        FillExecutableInformation();
                        string configurationFilePath = GetConfigurationFilePath();
                        ReadConfigurationFile(configurationFilePath);
                        FillOsPaths();
                        FillEnvironmentPaths();
                        isInitialized = true;
                    }
                }
                // Taken after objectLock is released. The first instance to get here wins, and
                // later ones leave the default unchanged.
                lock (DefaultEnvironmentAccessorLock)
                {
                    if (defaultEnvironmentAccessor == null)
                    {
                        defaultEnvironmentAccessor = this;
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is computed unless the GUID, product name and installation set path are known,
        /// so with an incomplete configuration every path keeps its previous value.
        /// </summary>
        private void FillEnvironmentPaths()
        {
            if (IsConfigurationValidInternal())
            {
                PathConstraints pathConstraints = CreateDirectoriesAutomatically ? PathConstraints.Create : PathConstraints.None;

                // Example: LocalAppData\torneTec\<release GUID>\<product>. Only this folder and
                // the temp folder are created automatically.
                this.applicationSettingsPath = CreatePathFromList(new string[]
                { folderCsidlLocalAppData, torneTecPart, this.releaseGuid, productPart } , pathConstraints);

                // The machine-wide settings folder is only combined, never created or checked.
                this.commonApplicationSettingsPath = CreatePathFromList(new string[]
                { folderCsidlCmnAppData, torneTecPart, this.releaseGuid, productPart }, PathConstraints.None);

                // The GUID-level common folder must already exist. If it does not, a
                // DirectoryNotFoundException wrapper is recorded, and it is thrown once the
                // accessor is initialized.
                this.commonGlobalSettingsPath = CreatePathFromList(new string[]
                { folderCsidlCmnAppData, torneTecPart, this.releaseGuid, }, PathConstraints.CheckExistence);

                this.logPath = CreatePathFromList(new string[]
                { folderCsidlCmnAppData, torneTecPart, this.releaseGuid, logPart }, PathConstraints.None);

                // On platforms other than Windows and Linux, tempPath is not set here.
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    this.tempPath = CreatePathFromList(new string[]
                    { this.folderTempDirectory, torneTecPart, this.releaseGuid, productPart }, pathConstraints);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    // On Linux the temp folder is one level deep, for example
                    // /tmp/myproduct-ab12cd34, and it uses the process-wide random suffix.
                    this.tempPath = CreatePathFromList(new string[]
                    { this.folderTempDirectory, productPart + "-" + randomPart }, pathConstraints);
                }

                CreateOnlineHelpPath();
            }
        }

        /// <summary>
        /// Looks up the release GUID as a value name under the HelpDesk LocationMap key in HKLM. A
        /// missing key leaves onlineHelpPath unchanged, and a missing or non-string value sets it
        /// to null.
        /// </summary>
        private void CreateOnlineHelpPath()
        {
            // Create the key path with some redirection
            if (releaseGuid != null)
            {
                // On 64-bit Windows, a 64-bit process reads the Wow6432Node branch directly, while
                // a 32-bit process is redirected there, so both read the same data.
                string subKeyPart = Environment.Is64BitProcess ? @"SOFTWARE\Wow6432Node\torneTec\HelpDesk\LocationMap" : @"SOFTWARE\torneTec\HelpDesk\LocationMap";

                RegistryKey keyHelpDesk = Registry.LocalMachine.OpenSubKey(subKeyPart);
                if (keyHelpDesk != null)
                {
                    onlineHelpPath = keyHelpDesk.GetValue(releaseGuid) as string;
                    keyHelpDesk.Close();
                }
            }
        }

        /// <summary>
        /// Joins the elements from left to right with Path.Combine. For example, {LocalAppData,
        /// "torneTec", &lt;guid&gt;, "Prod"} gives LocalAppData\torneTec\&lt;guid&gt;\Prod. An
        /// empty element adds nothing, a rooted later element discards everything before it, and a
        /// null element throws ArgumentNullException.
        /// </summary>
        private string CreatePathFromList(string[] pathElements, PathConstraints constraints)
        {
            string directoryPath = string.Empty;
            for (int i = 0; i < pathElements.Length; i++)
            {
                directoryPath = Path.Combine(directoryPath, pathElements[i]);
            }
            // PathConstraints.None matches no case, so the path is only returned.
            switch (constraints)
            {
                case PathConstraints.Create:
                    CreateDirectory(directoryPath);
                    break;
                case PathConstraints.CheckExistence:
                    CheckDirectory(directoryPath);
                    break;
            }

            return directoryPath;
        }

        /// <summary>
        /// Uses the first element whose local name starts with "Configuration" for the product name
        /// and InstallationSetInfoPath, then streams the installation-set file.
        /// InstallationSetInstance gives the GUID, release, versions and set path. A Product whose
        /// UniqueName matches gives the tool version, work folder and product root. Each
        /// ProductExtension adds an entry whatever its product.
        /// </summary>
        private void ReadConfigurationFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    // No external resources are resolved, and whitespace-only nodes are skipped.
                    using (XmlTextReader configurationReader = new XmlTextReader(filePath) { WhitespaceHandling = WhitespaceHandling.None, XmlResolver = null })
                    {
                        while (configurationReader.Read())
                        {
                            configurationReader.MoveToContent();

                            // Prefixes match too, so an element named ConfigurationRoot is also
                            // taken.
                            if (configurationReader.LocalName.StartsWith("Configuration"))
                            {
                                this.productName = configurationReader.GetAttribute("UniqueProductName");
                                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                                {
                                    productPart = productName;
                                }
                                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                                {
                                    productPart = productName?.ToLowerInvariant();
                                }

                                string installationSetInfoPath = configurationReader.GetAttribute("InstallationSetInfoPath");
                                if (null == installationSetInfoPath)
                                {
                                    break;
                                }
                                string path = null;
                                // A relative InstallationSetInfoPath is resolved against the
                                // configuration file's folder. For example, ..\Set\Info.xml beside
                                // C:\App\Tool.Configuration.xml gives C:\App\..\Set\Info.xml.
                                if (Path.IsPathRooted(installationSetInfoPath))
                                    path = installationSetInfoPath;
                                else
                                    path = Path.Combine(Path.GetDirectoryName(filePath), installationSetInfoPath);

                                if (null == path)
                                {
                                    break;
                                }

                                using (XmlTextReader xmlReader = new XmlTextReader(path) { WhitespaceHandling = configurationReader.WhitespaceHandling, XmlResolver = null })
                                {
                                    while (xmlReader.Read())
                                    {
                                        xmlReader.MoveToContent();
                                        if (xmlReader.LocalName == "InstallationSetInstance")
                                        {
                                            // An InstallationSetInstance element with no
                                            // attributes is ignored.
                                            if (xmlReader.AttributeCount > 0)
                                            {
                                                releaseGuid = xmlReader.GetAttribute("GUID");
                                                this.Release = xmlReader.GetAttribute("Release");
                                                this.installationSetPath = xmlReader.GetAttribute("InstallationSetPath");
                                                this.pythonVersion = xmlReader.GetAttribute("PythonVersion");
                                                this.MajorVersion = xmlReader.GetAttribute("MajorVersion");
                                                this.MinorVersion = xmlReader.GetAttribute("MinorVersion");
                                                this.MaintenanceVersion = xmlReader.GetAttribute("MaintenanceVersion");
                                                this.BuildVersion = xmlReader.GetAttribute("BuildVersion");

                                                // Without an InstallationSetPath attribute, the set
                                                // root is the grandparent of the info file's folder,
                                                // so C:\Inst\A\B\Info.xml gives C:\Inst.
                                                if (null == installationSetPath)
                                                {
                                                    // try calculate path of installation set path
                                                    installationSetPath = Path.GetDirectoryName(Path.GetFullPath(path));
                                                    const long count = 2;
                                                    for (long i = 0; i < count; ++i)
                                                    {
                                                        installationSetPath = Path.GetDirectoryName(installationSetPath);
                                                    }
                                                }
                                            }
                                        }
                                        else if (xmlReader.LocalName == "Product")
                                        {
                                            // A Product element counts only when its UniqueName
                                            // equals the product name exactly and the set path is
                                            // already known, so InstallationSetInstance must come
                                            // first in the file.
                                            if (xmlReader.GetAttribute("UniqueName") == productName && null != this.installationSetPath)
                                            {
                                                string productPath = xmlReader.GetAttribute("RelativePath");

                                                string majorVersion = xmlReader.GetAttribute("MajorVersion");
                                                string minorVersion = xmlReader.GetAttribute("MinorVersion");
                                                string maintenanceVersion = xmlReader.GetAttribute("MaintenanceVersion");
                                                // Major 3, minor 2 and maintenance 1 give "3.2.1",
                                                // and maintenance "0" or none gives "3.2". Without a
                                                // major or minor version, the Version attribute is
                                                // used as is.
                                                if (!string.IsNullOrEmpty(majorVersion) && !string.IsNullOrEmpty(minorVersion))
                                                {
                                                    string majorMinor = string.Format("{0}.{1}", majorVersion, minorVersion);
                                                    if (!string.IsNullOrEmpty(maintenanceVersion) && (maintenanceVersion != "0"))
                                                    {
                                                        this.toolVersion = string.Format("{0}.{1}", majorMinor, maintenanceVersion);
                                                    }
                                                    else
                                                    {
                                                        this.toolVersion = majorMinor;
                                                    }
                                                }
                                                else
                                                {
                                                    this.toolVersion = xmlReader.GetAttribute("Version");
                                                }

                                                // The work folder is
                                                // Documents\torneTec\<product>\<release>, or without
                                                // the release part when none is given; it is not
                                                // created.
                                                this.userWorkFolder = CreatePathFromList(new string[]
                                            { Environment.GetFolderPath(Environment.SpecialFolder.Personal), torneTecPart, productPart, Release ?? string.Empty }, PathConstraints.None);

                                                if (null != productPath)
                                                {
                                                    // RelativePath is resolved under the set root and
                                                    // normalized, so C:\Inst with Bin\..\Prod gives
                                                    // C:\Inst\Prod; a rooted RelativePath replaces the
                                                    // root.
                                                    productRoot = Path.Combine(installationSetPath, productPath);
                                                    productRoot = Path.GetFullPath(productRoot);
                                                }
                                            }
                                        } else if (xmlReader.LocalName == "ProductExtension")
                                        {
                                            // Missing attributes become empty strings, so no
                                            // extension property is null.
                                            string kind = xmlReader.GetAttribute("Kind") ?? string.Empty;
                                            string version = xmlReader.GetAttribute("Version") ?? string.Empty;
                                            string issueId = xmlReader.GetAttribute("IssueId") ?? string.Empty;
                                            string user = xmlReader.GetAttribute("User") ?? string.Empty;
                                            string date = xmlReader.GetAttribute("Date") ?? string.Empty;
                                            string majorVersion = xmlReader.GetAttribute("MajorVersion") ?? string.Empty;
                                            string minorVersion = xmlReader.GetAttribute("MinorVersion") ?? string.Empty;
                                            string maintenanceVersion = xmlReader.GetAttribute("MaintenanceVersion") ?? string.Empty;
                                            string buildVersion = xmlReader.GetAttribute("BuildVersion") ?? string.Empty;
                                            string patchLevel = xmlReader.GetAttribute("PatchLevel") ?? string.Empty;
                                            string hotfixLevel = xmlReader.GetAttribute("HotfixLevel") ?? string.Empty;
                                            string subBuildVersion = xmlReader.GetAttribute("SubBuildVersion") ?? string.Empty;
                                            string servicePackLevel = xmlReader.GetAttribute("ServicePackLevel") ?? string.Empty;
                                            string fileName = xmlReader.GetAttribute("FileName") ?? string.Empty;


                                            productExtensions.Add(new ProductExtension()
                                            {
                                                Kind = kind,
                                                Version = version,
                                                IssueId = issueId,
                                                User = user,
                                                Date = date,
                                                MajorVersion = majorVersion,
                                                MinorVersion = minorVersion,
                                                MaintenanceVersion = maintenanceVersion,
                                                BuildVersion = buildVersion,
                                                PatchLevel = patchLevel,
                                                HotfixLevel = hotfixLevel,
                                                SubBuildVersion = subBuildVersion,
                                                ServicePackLevel = servicePackLevel,
                                                FileName = fileName,
                                            });
                                        }
                                    }
                                    // The outer loop stops after the first matching Configuration
                                    // element, once the installation-set file has been read.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (XmlException xmlException)
                {
                    // XML errors and missing files in either file are rewrapped with the same
                    // message and type, while other exception types, such as a missing folder,
                    // propagate unwrapped.
                    ThrowException(xmlException.Message, xmlException.GetType());
                }
                catch (FileNotFoundException fileNotFoundException)
                {
                    ThrowException(fileNotFoundException.Message, fileNotFoundException.GetType());
                }
            }

            // Also reached when the file does not exist; values left by an earlier read still
            // satisfy this check.
            if (string.IsNullOrEmpty(releaseGuid) || string.IsNullOrEmpty(productName))
            {
                ThrowException(string.Format("File {0} is invalid.", filePath), typeof(ArgumentException));
            }
        }

        private string GetAssemblyPath()
        {
            // GetCallingAssembly returns the assembly of GetAssemblyPath's caller,
            // GetConfigurationFilePath, which is this library.
            return Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
        }

        /// <summary>
        /// Search order: &lt;exe&gt;.Configuration.xml beside the calling assembly, then beside the
        /// executable, then torneTec.Configuration.xml beside the calling assembly.
        /// </summary>
        private string GetConfigurationFilePath()
        {
            string configurationFilePath = null;
            string executableBaseName = Path.GetFileNameWithoutExtension(executableName);

            string assemblyPath = GetAssemblyPath();
            if (!string.IsNullOrEmpty(assemblyPath))
            {
                configurationFilePath = Path.Combine(assemblyPath, executableBaseName + ConfigurationFileName);
            }

            // When the assembly path is empty, the executable-directory candidate is tried
            // directly.
            if (string.IsNullOrEmpty(configurationFilePath) || !File.Exists(configurationFilePath))
            {
                configurationFilePath = Path.Combine(executableDirectory, executableBaseName + ConfigurationFileName);
            }

            if (string.IsNullOrEmpty(configurationFilePath) || !File.Exists(configurationFilePath))
            {
                if (!string.IsNullOrEmpty(assemblyPath))
                {
                    configurationFilePath = Path.Combine(assemblyPath, torneTecPart + ConfigurationFileName);
                }
            }

            // If every candidate is missing, the last one tried is reported and still returned.
            if (!File.Exists(configurationFilePath))
            {
                ThrowException(string.Format("File {0} not found.", configurationFilePath), typeof(FileNotFoundException));
            }

            return configurationFilePath;
        }

        /// <summary>
        /// These are static fields, so any accessor's call changes them for all. Create makes
        /// LocalApplicationData if it is missing, while CommonApplicationData is only looked up.
        /// </summary>
        private void FillOsPaths()
        {
            folderTempDirectory = Path.GetTempPath();

            folderCsidlLocalAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            folderCsidlCmnAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

        }

        private void CheckDirectory(string directoryPath)
        {
            if (!Directory.Exists(directoryPath))
            {
                string message = string.Format("Directory {0} was not found.", directoryPath);
                ThrowException(message, typeof(DirectoryNotFoundException));
            }
        }

        /// <summary>
        /// The name always ends in .exe whatever the real extension, so /opt/app/tool gives
        /// tool.exe and C:\A\b.com gives b.exe.
        /// </summary>
        private string GetExecutableName()
        {
            return Path.GetFileNameWithoutExtension(executablePath) + ".exe";
        }

        /// <summary>
        /// Gets the current process's main module path through GetModuleFileName with a null module
        /// handle, retrying with a larger buffer while the result fills it.
        /// </summary>
        private void FillExecutableInformation()
        {
            uint nSize = NativeMethods.MAX_PATH;
            StringBuilder executableText = new StringBuilder((int)nSize);
            uint nSizeReturn = NativeMethods.GetModuleFileName(IntPtr.Zero, executableText, executableText.Capacity);

            // If the buffer is too small, the return value is equal to the size of the buffer, and the last error code is set
            // to ERROR_INSUFFICIENT_BUFFER. This can also occur when the buffer size exactly
            // matches the size of the executable name, and the function succeeds.
            while (nSizeReturn != 0 && nSizeReturn == nSize && (Marshal.GetLastWin32Error() == NativeMethods.ERROR_INSUFFICIENT_BUFFER))
            {
                // Each retry adds another MAX_PATH of capacity, growing from one to two, then
                // three times MAX_PATH.
                nSize += NativeMethods.MAX_PATH;
                executableText.Capacity = (int)nSize;
                nSizeReturn = NativeMethods.GetModuleFileName(IntPtr.Zero, executableText, executableText.Capacity);
            }
            if (nSizeReturn != 0)
            {
                try
                {
                    // GetFullPath normalizes the returned path; if it rejects the text, the path
                    // is read from the current process's main module instead.
                    executablePath = Path.GetFullPath(executableText.ToString());
                }
                catch (ArgumentException)
                {
                    // if above code fails, try to get executable path from Process Class
                    if (Process.GetCurrentProcess() != null && Process.GetCurrentProcess().MainModule != null)
                    {
                        executablePath = Process.GetCurrentProcess().MainModule.FileName;
                    }
                }
                executableName = GetExecutableName();
                executableDirectory = Path.GetDirectoryName(executablePath);
                return;
            }
            // A zero return is reported as an InsufficientMemoryException wrapped in a
            // ConfigurationException. During construction it is only recorded, so Initialize
            // continues.
            ThrowException("Could not get module filename.", typeof(InsufficientMemoryException));
        }

        /// <summary>
        /// Always builds, records and logs the error, but throws only after initialization, so a
        /// failing first initialization still returns a constructed accessor with lastException
        /// set.
        /// </summary>
        private void ThrowException(string exceptionMessage, Type exceptionType)
        {
            ConfigurationException configurationException = new ConfigurationException(exceptionMessage, exceptionType);
            lastException = configurationException;

            ErrorLogger.LogError(configurationException);

            if (isInitialized)
                throw configurationException;
        }

        /// <summary>
        /// Disposes the reader and writer only if they were created and implement IDisposable, then
        /// passes this accessor to XmlSettingsHandler.RemoveInstance.
        /// </summary>
        public void Dispose()
        {
            (this.readSettings as IDisposable)?.Dispose();
            (this.writeSettings as IDisposable)?.Dispose();

            XmlSettingsHandler.RemoveInstance(this);
        }
    }
}
