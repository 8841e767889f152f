/*
 * Checks the CreateSource program end to end by launching the built CreateSource.dll with dotnet,
 * asserting its exact standard output and the INI files it writes. Reads those files back with
 * IniParser. Each test works in its own temporary directory, created by a field initializer and
 * deleted in Dispose. Tests that register scanners first copy the model list into that directory.
 * The upgrade test instead calls ConfigurationHelper in the test process, pointing PathUtility's
 * static paths at the temporary directory and restoring them afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using CreateSource.Services;
using CreateSource.Utilities;
using IniParser;
using IniParser.Model;
using Xunit;

namespace CreateSource.Tests
{
    /// <summary>
    /// Runs the built program as its users do, each test in a fresh working directory, where off
    /// Windows PathUtility's paths are flat file names.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// Expected output both when no argument is given and when more than two arguments are
        /// given.
        /// </summary>
        private const string Usage = "Enter Model and IP for Network\nEnter Model Only for USB\n";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh, empty directory.
        /// </summary>
        private readonly string _directory = Directory.CreateTempSubdirectory("CreateSource").FullName;

        public void Dispose()
        {
            // The recursive delete also removes the files and subfolders the program wrote.
            Directory.Delete(_directory, true);
        }

        private void CopyModelList()
        {
            // The program looks models up in this list, which it expects at
            // PathUtility.KMScanListPath relative to its working directory.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "KMScanList.dat"), Path.Combine(_directory, PathUtility.KMScanListPath));
        }

        private string Run(params string[] args)
        {
            // The child process uses the test directory as its working directory, so the relative
            // PathUtility paths resolve inside it.
            ProcessStartInfo startInfo = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = _directory,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            // ArgumentList passes each argument separately, so values with spaces or parentheses
            // such as "X200(J)" need no quoting.
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CreateSource.dll"));
            foreach (string arg in args)
                startInfo.ArgumentList.Add(arg);
            using (Process process = Process.Start(startInfo))
            {
                // Both streams are read to the end before waiting, so the returned output is
                // complete.
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // Any nonzero exit fails the test with stderr as the message, so even rejected
                // input such as an unsupported model must exit with 0.
                Assert.True(process.ExitCode == 0, error);
                return output;
            }
        }

        private IniData Read(string path)
        {
            return new FileIniDataParser().ReadFile(Path.Combine(_directory, path));
        }

        /// <summary>
        /// Scanner names are stored as Base64 of their UTF-8 bytes; for example, "X100" is compared
        /// as Encoded("X100").
        /// </summary>
        private static string Encoded(string name)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(name));
        }

        [Fact]
        public void NoArgumentPrintsUsageAndWritesNothing()
        {
            Assert.Equal(Usage, Run());

            // A usage-only run must create nothing at all in the working directory.
            Assert.Empty(Directory.GetFileSystemEntries(_directory));
        }

        [Fact]
        public void UpgradeWithNoConfigurationWritesAnEmptyOne()
        {
            Assert.Equal("Upgrade Complete\n", Run("Upgrade"));

            byte[] bytes = File.ReadAllBytes(Path.Combine(_directory, PathUtility.ConfigurationFilePath));
            // 0xEF is the first byte of a UTF-8 byte order mark, so the file must be written
            // without one.
            Assert.NotEqual(0xEF, bytes[0]);
            IniData data = Read(PathUtility.ConfigurationFilePath);
            Assert.Equal("", data["Setting"]["Type"]);
            Assert.Equal("", data["Setting"]["DefaultUse"]);
            Assert.Equal("0", data["Setting"]["RegNum"]);
        }

        [Fact]
        public void UsbRegistrationAndItsDuplicate()
        {
            CopyModelList();

            // A USB registration adds " (USB)" to both name and model. It fills Scanner1 with
            // definition file KM_TWAIN1.ini, sets Type to 2 and points DefaultUse at scanner 1.
            Assert.Equal("Scanner Name: X100 (USB) Scanner Model: X100 (USB)\nScanner USB Created\n", Run("X100"));
            IniData data = Read(PathUtility.ConfigurationFilePath);
            Assert.Equal(Encoded("X100 (USB)"), data["Scanner1"]["Name"]);
            Assert.Equal("X100 (USB)", data["Scanner1"]["Model"]);
            Assert.Equal("KM_TWAIN1.ini", data["Scanner1"]["DefFile"]);
            Assert.Equal("0", data["Scanner1"]["Pos"]);
            Assert.Equal("1", data["Setting"]["DefaultUse"]);
            Assert.Equal("1", data["Setting"]["RegNum"]);
            Assert.Equal("2", data["Setting"]["Type"]);
            // A USB scanner's definition file has an empty ScannerAddress.
            Assert.Equal("", Read(PathUtility.SubDirectoryPath + "KM_TWAIN1.ini")["Contents"]["ScannerAddress"]);

            // Registering the same USB model again only makes it the default and adds no Scanner2
            // section.
            Assert.Equal("Duplicate USB\nSetting it Default\n", Run("X100"));
            Assert.False(Read(PathUtility.ConfigurationFilePath).Sections.ContainsSection("Scanner2"));
        }

        [Fact]
        public void UsbRegistrationFindsTheListsLastEntry()
        {
            CopyModelList();

            Assert.Equal("Scanner Name: Y200 (USB) Scanner Model: Y200 (USB)\nScanner USB Created\n", Run("Y200"));
            Assert.Equal("2", Read(PathUtility.ConfigurationFilePath)["Setting"]["Type"]);
        }

        [Fact]
        public void NetworkRegistrationRenamesAnotherAddressAndDefaultsADuplicate()
        {
            CopyModelList();

            Assert.Equal("Scanner Name: X100 Scanner Model: X100 Scanner Address: 127.0.0.2\nScanner Network Created\n", Run("X100", "127.0.0.2"));
            // The same model at a new address gets the name suffix "(1)" and becomes the default,
            // so DefaultUse moves to 2.
            Assert.Equal("Scanner Name: X100(1) Scanner Model: X100 Scanner Address: 127.0.0.3\nScanner Network Created\n", Run("X100", "127.0.0.3"));
            Assert.Equal("2", Read(PathUtility.ConfigurationFilePath)["Setting"]["DefaultUse"]);
            Assert.Equal("Duplicate Model and IP Address\nSetting it Default\n", Run("X100", "127.0.0.2"));

            IniData data = Read(PathUtility.ConfigurationFilePath);
            Assert.Equal(Encoded("X100"), data["Scanner1"]["Name"]);
            Assert.Equal(Encoded("X100(1)"), data["Scanner2"]["Name"]);
            Assert.Equal("X100", data["Scanner2"]["Model"]);
            // After network runs Type is 1, against 2 for USB.
            Assert.Equal("1", data["Setting"]["Type"]);
            Assert.Equal("2", data["Setting"]["RegNum"]);
            Assert.Equal("1", data["Setting"]["DefaultUse"]);
            Assert.Equal("127.0.0.2", Read(PathUtility.SubDirectoryPath + "KM_TWAIN1.ini")["Contents"]["ScannerAddress"]);
            Assert.Equal("127.0.0.3", Read(PathUtility.SubDirectoryPath + "KM_TWAIN2.ini")["Contents"]["ScannerAddress"]);
        }

        [Fact]
        public void NetworkRenameIsCheckedAgainstEarlierEntries()
        {
            CopyModelList();
            // Scanner1 already holds "X100(1)" and Scanner2 holds "X100", so the rename must skip
            // "(1)" even though that name appears in an earlier section.
            File.WriteAllText(Path.Combine(_directory, PathUtility.ConfigurationFilePath), "[Setting]\nRegNum = 2\n[Scanner1]\nName = " + Encoded("X100(1)") + "\nDefFile = KM_TWAIN1.ini\n[Scanner2]\nName = " + Encoded("X100") + "\nDefFile = KM_TWAIN2.ini\n");
            for (int i = 1; i <= 2; ++i)
                File.WriteAllText(Path.Combine(_directory, PathUtility.SubDirectoryPath + "KM_TWAIN" + i + ".ini"), "[Contents]\nScannerAddress = 127.0.0." + (i + 1) + "\n");

            Assert.Equal("Scanner Name: X100(2) Scanner Model: X100 Scanner Address: 127.0.0.4\nScanner Network Created\n", Run("X100", "127.0.0.4"));
            Assert.Equal(Encoded("X100(2)"), Read(PathUtility.ConfigurationFilePath)["Scanner3"]["Name"]);
        }

        [Fact]
        public void UnsupportedModelsAndTooManyArgumentsAreRejectedAndJapaneseModelsTrimmed()
        {
            CopyModelList();

            Assert.Equal("Model not supported\n", Run("Z900"));
            Assert.Equal(Usage, Run("X100", "127.0.0.2", "extra"));
            // Neither rejected run may create the configuration file.
            Assert.False(File.Exists(Path.Combine(_directory, PathUtility.ConfigurationFilePath)));

            // A "(J)" suffix is announced and trimmed, so "X200(J)" registers as model X200.
            Assert.Equal("Japanese Model\nScanner Name: X200 (USB) Scanner Model: X200 (USB)\nScanner USB Created\n", Run("X200(J)"));
            Assert.Equal("X200 (USB)", Read(PathUtility.ConfigurationFilePath)["Scanner1"]["Model"]);
        }

        [Fact]
        public void UpgradeMovesTheOldConfigurationAndEncodesItsNames()
        {
            // The trailing slash matters because PathUtility paths are joined by plain string
            // concatenation.
            string oldFolder = Path.Combine(_directory, "old", "KM_TWAIN") + "/";
            Directory.CreateDirectory(oldFolder);
            // The old configuration stores names unencoded.
            File.WriteAllText(oldFolder + "RegList.ini", "[Setting]\nRegNum = 2\n[Scanner1]\nName = X100\nDefFile = KM_TWAIN1.ini\n[Scanner2]\nName = Y200 (USB)\nDefFile = KM_TWAIN2.ini\n");
            for (int i = 1; i <= 2; ++i)
                File.WriteAllText(oldFolder + "KM_TWAIN" + i + ".ini", "[Authentication]\nUsername = user\nPassword = secret\n");
            // PathUtility's paths are shared static state, so they are saved here and restored in
            // finally even when an assertion fails.
            string[] saved = { PathUtility.ParentDirectory, PathUtility.SubDirectoryPath, PathUtility.ConfigurationFilePath, PathUtility.AppDataJalrovikPath, PathUtility.PrecedentConfigurationFilePath };
            try
            {
                // Send the new location to "new" under the test directory and the old location to
                // the seeded folder.
                PathUtility.ParentDirectory = Path.Combine(_directory, "new") + "/";
                PathUtility.SubDirectoryPath = PathUtility.ParentDirectory + "KM_TWAIN/";
                PathUtility.ConfigurationFilePath = PathUtility.SubDirectoryPath + PathUtility.ConfigurationFileName;
                PathUtility.AppDataJalrovikPath = oldFolder;
                PathUtility.PrecedentConfigurationFilePath = oldFolder + PathUtility.ConfigurationFileName;

                // Upgrade reports success by returning true.
                Assert.True(new ConfigurationHelper(new[] { "Upgrade" }).Upgrade());

                // The old folder is gone after the upgrade, so its contents were moved rather than
                // copied.
                Assert.False(Directory.Exists(oldFolder));
                IniData data = Read(PathUtility.ConfigurationFilePath);
                // Plain names from the old file are Base64-encoded during the upgrade.
                Assert.Equal(Encoded("X100"), data["Scanner1"]["Name"]);
                Assert.Equal(Encoded("Y200 (USB)"), data["Scanner2"]["Name"]);
                for (int i = 1; i <= 2; ++i)
                {
                    IniData definition = Read(PathUtility.SubDirectoryPath + "KM_TWAIN" + i + ".ini");
                    // Username and password values in each moved definition file are emptied.
                    Assert.Equal("", definition["Authentication"]["Username"]);
                    Assert.Equal("", definition["Authentication"]["Password"]);
                }
            }
            finally
            {
                PathUtility.ParentDirectory = saved[0];
                PathUtility.SubDirectoryPath = saved[1];
                PathUtility.ConfigurationFilePath = saved[2];
                PathUtility.AppDataJalrovikPath = saved[3];
                PathUtility.PrecedentConfigurationFilePath = saved[4];
            }
        }
    }
}
