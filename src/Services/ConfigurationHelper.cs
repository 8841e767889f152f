/*
 * Keeps a scanner registry in RegList.ini, one settings INI per registered scanner, and a list of
 * supported models read from the TWAIN folder. Unless the first argument is "Upgrade", the
 * constructor loads the model list and the registry. Main then calls CheckIfSupported, a PreCreate
 * duplicate check and ConfigSource in that order, and all of them share _data, _subData and
 * _datFile. Registry entries live in sections Scanner1, Scanner2 and so on, and each loop walks
 * them from 1 until a Name lookup gives null. Every file written here is passed through RemoveBOM
 * afterwards.
 */
using System;
using CreateSource.Helpers;
using CreateSource.Messages;
using IniParser;
using IniParser.Model;
using CreateSource.Utilities;

namespace CreateSource.Services
{
    class ConfigurationHelper
    {
        // Helpers
        private CryptographyHelper _cryptographyHelper;

        // Services
        private FileIniDataParser _parser;

        // Instantiated Variables
        private IniData _data;
        private IniData _subData;
        private IniData _datFile;

        /// <summary>
        /// args must hold at least one element. On the Upgrade path nothing is loaded, so _data
        /// stays null until Upgrade sets it and _datFile stays null.
        /// </summary>
        public ConfigurationHelper(string[] args)
        {
            _cryptographyHelper = new CryptographyHelper();
            _parser = new FileIniDataParser();
            if (!string.Equals(args[0], "Upgrade")) 
            {
                ReadDeviceModelFile();
                PreCheck();
            }
        }

        /// <summary>
        /// Handles three cases. If neither the old nor the new configuration file exists, it
        /// creates a fresh folder and a RegList.ini with an empty Type and DefaultUse and RegNum
        /// "0". If the shared folder is missing, it moves the old AppData folder across and encodes
        /// the stored names. Otherwise there is nothing to do. It returns true in every case.
        /// </summary>
        public bool Upgrade()
        {
            if(System.IO.File.Exists(PathUtility.PrecedentConfigurationFilePath) == false &&
               System.IO.File.Exists(PathUtility.ConfigurationFilePath) == false)
               {
                   System.IO.Directory.CreateDirectory(PathUtility.SubDirectoryPath);
                   System.IO.File.Create(PathUtility.ConfigurationFilePath).Close();
                   _data = new IniData();
                   _data["Setting"]["Type"] = "";
                   _data["Setting"]["DefaultUse"] = "";
                   _data["Setting"]["RegNum"] = "0";
                   _parser.WriteFile(PathUtility.ConfigurationFilePath, _data);
                   FileUtility.RemoveBOM(PathUtility.ConfigurationFilePath);
                   return true;
               }
                // If AppData contains the folder and our folder doesn't exist in
                // the common documents then proceed to upgrade
                if(System.IO.Directory.Exists(PathUtility.SubDirectoryPath) == false)
                {
                    CopyAppDataDirectory();
                    EncodeScannerNames();
                    return true;
                }
                return true;
        }
        public bool RenameDefFiles()
        {
            string[] fileEntries = System.IO.Directory.GetFiles(PathUtility.SubDirectoryPath);
            string filename;
            foreach(string fileName in fileEntries)
            {
                filename = System.IO.Path.GetFileName(fileName);
                if(filename.Contains("VALLANOR"))
                {
                    System.IO.File.Move(fileName, PathUtility.SubDirectoryPath + filename);
                }
            }
            return true;
        }
        /// <summary>
        /// The parent folder is created first, because Directory.Move does not create missing
        /// parent folders of the destination.
        /// </summary>
        public bool CopyAppDataDirectory()
        {
            if(System.IO.Directory.Exists(PathUtility.ParentDirectory) == false)
            {
                System.IO.Directory.CreateDirectory(PathUtility.ParentDirectory);
            }
            System.IO.Directory.Move(PathUtility.AppDataJalrovikPath, PathUtility.SubDirectoryPath);
            return true;
        }
        /// <summary>
        /// For each ScannerN with a non-empty Name, it encodes the name and clears Username and
        /// Password in that scanner's DefFile. Both files are rewritten inside the loop, so each
        /// scanner is saved as soon as it is processed. Entries with an empty Name are skipped.
        /// </summary>
        public bool EncodeScannerNames()
        {
            _data = _parser.ReadFile(PathUtility.ConfigurationFilePath);
            if (_data != null)
            {
                for (int i = 1;; ++i)
                {
                    if (_data["Scanner" + i]["Name"] == null)
                        break;
                    if (_data["Scanner" + i]["Name"] != String.Empty)
                    {
                        _data["Scanner" + i]["Name"] = _cryptographyHelper.Base64Encode(_data["Scanner" + i]["Name"]);
                        _subData = _parser.ReadFile(PathUtility.SubDirectoryPath + _data["Scanner" + i]["DefFile"]);
                        // Blank out Authentication fields
                        _subData["Authentication"]["Username"] = string.Empty;
                        _subData["Authentication"]["Password"] = string.Empty;
                        _parser.WriteFile(PathUtility.ConfigurationFilePath, _data);
                        FileUtility.RemoveBOM(PathUtility.ConfigurationFilePath);
                        _parser.WriteFile(PathUtility.SubDirectoryPath + _data["Scanner" + i]["DefFile"], _subData);
                        FileUtility.RemoveBOM(PathUtility.SubDirectoryPath + _data["Scanner" + i]["DefFile"]);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The folder check must come first, because the configuration check only reads a file that
        /// lives inside that folder. If the file is absent, an empty IniData is used, and the file
        /// is only created on the first write.
        /// </summary>
        private bool PreCheck()
        {
            PreCheckDirectory();
            PreCheckConfigurationFile();
            return true;
        }
        private bool PreCheckConfigurationFile()
        {
            if (FileUtility.CheckConfigurationFileExistence())
            {
                _data = _parser.ReadFile(PathUtility.ConfigurationFilePath); // Proceed to configure
            }
            else
            {
                _data = new IniData(); // Create config then proceed
            }
            return true;
        }
        private bool PreCheckDirectory()
        {
            if (!FileUtility.CheckDirectoryExistence())
            {
                // Create Brand Directory 
                FileUtility.CreateBrandDirectory();
            }
            return true;
        }
        /// <summary>
        /// Searches Machine1 to MachineN, where N comes from MachineList Number, for an exact and
        /// case-sensitive match on MachineName. It returns false when the list was not loaded.
        /// </summary>
        public bool CheckIfSupported(string model)
        {
            if (_datFile != null)
            {
                // Throws if Number is missing or not an integer.
                for (int i = 1; i <= int.Parse(_datFile["MachineList"]["Number"]) ; ++i)
                {
                    if (model == _datFile["Machine" + i]["MachineName"])
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        private bool ReadDeviceModelFile()
        {
            _datFile = _parser.ReadFile(PathUtility.KMScanListPath);
            return true;
        }
        /// <summary>
        /// Fills the first ScannerN whose Name is null or empty. If RegNum is empty it starts the
        /// count at 1. Otherwise, for example with RegNum "2" and Scanner3 free, DefaultUse becomes
        /// "3", RegNum "3" and Pos "2". It also writes a new DefFile with the address and blank
        /// credentials. It returns true even when _data is null.
        /// </summary>
        public bool ConfigSource(string Name, string Model, string ip = "")
        {
            if(_data != null)
            {
                for(int i = 1;; ++i)
                {
                    if(_data["Scanner" + i]["Name"] == null || _data["Scanner" + i]["Name"] == string.Empty)
                    {
                        // Configure Scanner Type
                        _data["Setting"]["Type"] = RetrieveScannerType(Model);

                        if(_data["Setting"]["RegNum"] == null || _data["Setting"]["RegNum"] == String.Empty)
                        {
                            _data["Scanner" + i]["Pos"] = "0";
                            _data["Setting"]["DefaultUse"] = "1";
                            _data["Setting"]["RegNum"] = "1";
                            _parser.WriteFile(PathUtility.ConfigurationFilePath, _data);
                        }
                        else
                        {
                            _data["Setting"]["DefaultUse"] = i.ToString();
                            _data["Setting"]["RegNum"] = (int.Parse(_data["Setting"]["RegNum"]) + 1).ToString();
                            // Pos is the zero-based place of the new entry, derived from the
                            // incremented count.
                            _data["Scanner" + i]["Pos"] = (int.Parse(_data["Setting"]["RegNum"]) - 1).ToString();
                        }
                        // Configure Scanner Name & Model
                        _data["Scanner" + i]["Name"] = _cryptographyHelper.Base64Encode(Name);
                        _data["Scanner" + i]["Model"] = Model;
                        // The file names are built from slot number i, so reusing an emptied slot
                        // overwrites that slot's existing files.
                        _data["Scanner" + i]["DefFile"] = PathUtility.InitialDefFile + i + ".ini";
                        _data["Scanner" + i]["LastScan"] = "N_LSTSCN" + i + ".ini";
                        _data["Scanner" + i]["ScanList"] = "N_SCNLST" + i + ".ini";
                        _subData = new IniData();
                        _subData["Contents"]["Unit"] = "1";
                        _subData["Contents"]["ScannerAddress"] = ip;

                        _subData["Contents"]["Compression"] = "3";
                        _subData["Contents"]["CompressionGray"] = "3";

                        // Default to empty
                        _subData["Authentication"]["Username"] = string.Empty;
                        _subData["Authentication"]["Password"] = string.Empty;
                        _subData["Authentication"]["Auth"] = string.Empty;
                        _subData["Authentication"]["Account"] = string.Empty;
                        _subData["Authentication"]["ID"] = string.Empty;

                        // If Default region is Metric system then use cm else use inch
                        if(System.Globalization.RegionInfo.CurrentRegion.IsMetric == true)
                        {
                            // The value 0 is written for metric regions and 1 otherwise. This
                            // overwrites the "1" set a few lines above.
                            _subData["Contents"]["Unit"] = "0";
                        }
                        else
                        {
                            _subData["Contents"]["Unit"] = "1";
                        }

                        _parser.WriteFile(PathUtility.ConfigurationFilePath, _data);
                        FileUtility.RemoveBOM(PathUtility.ConfigurationFilePath);
                        _parser.WriteFile(PathUtility.SubDirectoryPath + _data["Scanner" + i]["DefFile"], _subData);
                        FileUtility.RemoveBOM(PathUtility.SubDirectoryPath + _data["Scanner" + i]["DefFile"]);

                        break;
                    }
                }
            }
            return true;
        }
        public string RetrieveScannerType(string model)
        {
            if (_datFile != null)
            {
                for (int i = 1; i <= int.Parse(_datFile["MachineList"]["Number"]); ++i)
                {
                    if (model == _datFile["Machine" + i]["MachineName"])
                    {
                        return _datFile["Machine" + i]["Type"];
                    }
                }
            }
            // Reached when the model is not in the list.
            throw new ArgumentOutOfRangeException();
        }
        /// <summary>
        /// Returns true when the name is free and sets Name to it, possibly with a counter added.
        /// It returns false when an entry with the same name already has the same address; in that
        /// case the entry is made the default. Main treats false as a duplicate and exits.
        /// </summary>
        public bool PreCreateProcessNetwork(ref string Name, string Address)
        {
            int count = 1;
            string tempString = Name;
            if (_data != null)
            {
                for (int i = 1;; ++i)
                {
                    if(_data["Scanner" + i]["Name"] == null)
                    {
                        Name = tempString;
                        return true;
                    }
                    if (_data["Scanner" + i]["Name"] == _cryptographyHelper.Base64Encode(tempString))
                    {
                        // A matching name alone is not a duplicate. The stored address in that
                        // scanner's DefFile decides whether this is a duplicate or a name clash.
                        _subData = _parser.ReadFile(PathUtility.SubDirectoryPath + _data["Scanner" + i]["DefFile"]);
                        if(_subData["Contents"]["ScannerAddress"] == Address)
                        {
                            _data["Setting"]["DefaultUse"] = i.ToString();
                            _parser.WriteFile(PathUtility.ConfigurationFilePath, _data);
                            FileUtility.RemoveBOM(PathUtility.ConfigurationFilePath);
                            return false;
                        }
                        else
                        {
                            // Trims back to the base name, then adds a counter. Example: "X100"
                            // with count 1 becomes "X100(1)". The new name is checked again from
                            // the first entry.
                            tempString = tempString.Substring(0, Name.Length);
                            tempString = tempString + "(" + count.ToString() + ")";
                            // Setting i to 0 makes the loop's ++i restart the scan at Scanner1, so
                            // the renamed candidate is checked against every entry.
                            i = 0;
                        }
                        count++;
                    }
                }
            }
            throw new ArgumentOutOfRangeException();
        }
        /// <summary>
        /// Unlike the network check, this returns true on a duplicate. The matching entry is then
        /// made the default and saved. Model must already carry the " (USB)" suffix, because that
        /// is the form that was stored.
        /// </summary>
        public bool PreCreateProcessUSB(string Model)
        {
            if(_data != null)
            {
                for (int i = 1;; ++i)
                {
                    if(_data["Scanner" + i]["Name"] == null)
                    {
                        break;
                    }
                    if(_data["Scanner" + i]["Name"] == _cryptographyHelper.Base64Encode(Model))
                    {
                        _data["Setting"]["DefaultUse"] = i.ToString();
                        _parser.WriteFile(PathUtility.ConfigurationFilePath, _data);
                        FileUtility.RemoveBOM(PathUtility.ConfigurationFilePath);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
