using System;
using System.Diagnostics;
using System.IO;
using CreateSource.Utilities;
using IniParser;
using IniParser.Model;
using Xunit;

namespace CreateSource.Tests
{
    /// <summary>
    /// Runs the built program as its users do, in a fresh working directory, where off Windows
    /// PathUtility's paths are flat file names.
    /// </summary>
    public class JobTests
    {
        private static string NewWorkingDirectory()
        {
            return Directory.CreateTempSubdirectory("CreateSource").FullName;
        }

        private static string Run(string directory, params string[] args)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo("dotnet")
            {
                WorkingDirectory = directory,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CreateSource.dll"));
            foreach (string arg in args)
                startInfo.ArgumentList.Add(arg);
            using (Process process = Process.Start(startInfo))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, error);
                return output;
            }
        }

        private static IniData Read(string directory, string path)
        {
            return new FileIniDataParser().ReadFile(Path.Combine(directory, path));
        }

        [Fact]
        public void NoArgumentPrintsUsageAndWritesNothing()
        {
            string directory = NewWorkingDirectory();

            string output = Run(directory);

            Assert.Equal("Enter Model and IP for Network\nEnter Model Only for USB\n", output);
            Assert.Empty(Directory.GetFileSystemEntries(directory));
        }

        [Fact]
        public void UpgradeWithNoConfigurationWritesAnEmptyOne()
        {
            string directory = NewWorkingDirectory();

            Assert.Equal("Upgrade Complete\n", Run(directory, "Upgrade"));

            byte[] bytes = File.ReadAllBytes(Path.Combine(directory, PathUtility.ConfigurationFilePath));
            Assert.NotEqual(0xEF, bytes[0]);
            IniData data = Read(directory, PathUtility.ConfigurationFilePath);
            Assert.Equal("", data["Setting"]["Type"]);
            Assert.Equal("", data["Setting"]["DefaultUse"]);
            Assert.Equal("0", data["Setting"]["RegNum"]);
        }
    }
}
