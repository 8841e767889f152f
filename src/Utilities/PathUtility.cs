using System;

namespace CreateSource.Utilities
{
    /// <summary>
    /// Static path set. Every combined path relies on each piece carrying its own backslashes, e.g.
    /// ParentDirectory + SubDirectory gives "&lt;CommonDocuments&gt;\Kyocera\KM_TWAIN\".
    /// </summary>
    class PathUtility
    {
        public PathUtility() { }

        // Our Directory
        public static string Directory = @"\Kyocera\";
        public static string SubDirectory = @"KM_TWAIN\";
        /// <summary>
        /// Prefix for per-scanner definition files, e.g. scanner 2 uses "KM_TWAIN2.ini".
        /// </summary>
        public static string InitialDefFile = @"KM_TWAIN";
        // Our DAT File Name
        public static string DATFileName = @"KMScanList.dat";
        // Windows Directory
        public static string WindowDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);
        // Windows TWAIN DAT Directory
        public static string Twain32Directory = @"\twain_32\";
        /// <summary>
        /// With WindowDirectory and the leading backslash of Twain32Directory, this gives
        /// "&lt;Windows&gt;\twain_32\KMTWAIN\KMScanList.dat".
        /// </summary>
        public static string Twain32SubDirectory = @"\KMTWAIN\";
        // Full combined path of our DAT File
        public static string KMScanListPath = WindowDirectory + Twain32Directory + Twain32SubDirectory + DATFileName;
        // AppData Roaming Directory
        public static string AppDataDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        // Common Documents Directory
        public static string CommonDocuments = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);
        // Parent Directory 
        public static string ParentDirectory = CommonDocuments + Directory;
        // Our Directory Path
        public static string SubDirectoryPath = ParentDirectory + SubDirectory;
        // Our Configuration File Name
        public static string ConfigurationFileName = "RegList.ini";
        // Full path of our configuration file
        public static string ConfigurationFilePath = SubDirectoryPath + ConfigurationFileName;
        // Previous location of our directory in AppData Roaming
        public static string AppDataJalrovikPath = AppDataDirectory + @"\Kyocera\KM_TWAIN\";
        // Precedent configuration file path 
        public static string PrecedentConfigurationFilePath = AppDataJalrovikPath + ConfigurationFileName;
    }
}
