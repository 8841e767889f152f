/*
 * Checks for and creates the shared scanner folder, and rewrites INI files without a UTF-8 byte
 * order mark. ConfigurationHelper calls RemoveBOM after each file it writes.
 */
using System.IO;
using System.Text;

namespace CreateSource.Utilities
{
    class FileUtility
    {
        public static bool CheckConfigurationFileExistence()
        {
            return File.Exists(PathUtility.ConfigurationFilePath);
        }
        public static bool CheckDirectoryExistence()
        {
            return Directory.Exists(PathUtility.SubDirectoryPath);
        }
        public static bool CreateBrandDirectory()
        {
            Directory.CreateDirectory(PathUtility.SubDirectoryPath);
            return true;
        }
        /// <summary>
        /// Rewrites filePath in place without a leading byte order mark, staging the text in test.ini
        /// inside the shared folder. Always returns false.
        /// </summary>
        public static bool RemoveBOM(string filePath)
        {
            string output;
            using (StreamReader streamReader = new StreamReader(filePath, Encoding.UTF8))
            {
                output = streamReader.ReadToEnd();
            }
            // The UTF-8 reader may already drop a leading mark. This check removes a leading
            // U+FEFF that is left in the text.
            if (output.Length > 0 && output[0] == '\uFEFF')
                output = output.Substring(1);

            string path = PathUtility.SubDirectoryPath + "test.ini";
            // File.WriteAllText with no encoding argument writes UTF-8 without a byte order mark.
            System.IO.File.WriteAllText(path, output);

            // The original file is deleted first, because File.Move fails when the destination
            // already exists.
            System.IO.File.Delete(filePath);
            System.IO.File.Move(path, filePath);

            return false;
        }
    }
}
