/*
 * Keeps image-edit settings in one shared instance and saves two of them, DontAskAutoSave and
 * IsAutoSave, to ImageEdit.config in a Config folder under the application base directory. Load
 * reads the file's "config" element and passes the "item" nodes of each child whose first
 * attribute is "Common" to ReadNode. Save backs up the previously loaded file and then writes a
 * new document. Load must run before Save, because only Load sets the file path. Mode, exit code,
 * pixel-spacing flag and origin path are held in memory only and are never written.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using DataModule;
using LogModule;
using UtilityModule;

namespace ImageEditViewModule.Config
{
    public class ImageEditConfigModel : IDisposable
    {
        /// <summary>
        /// Created when the type is first used; the constructor is still public, so separate
        /// instances can also be made.
        /// </summary>
        private static readonly ImageEditConfigModel _handle = new ImageEditConfigModel();
        public static ImageEditConfigModel Handle { get { return _handle; } }
        private string _configDir;
        private string _configFullPath;
        /// <summary>
        /// Set to true only after a successful Load, and checked by Save to decide whether to make
        /// a backup first.
        /// </summary>
        private bool _configLoaded;

        protected bool _disposed = false;

        private bool _dontAskAutoSave;
        private bool _isAutoSave;
        private ProgramMode _currentMode;
        private ExitCodeType _appExitCode;
        private bool _pixelspacingExists;
        private string _imageOriginPath;

        public bool DontAskAutoSave { get { return _dontAskAutoSave; } set { _dontAskAutoSave = value; } }
        public bool IsAutoSave { get { return _isAutoSave; } set { _isAutoSave = value; } }
        public ProgramMode CurrentMode { get { return _currentMode; } set { _currentMode = value; } }
        public ExitCodeType AppExitCode { get { return _appExitCode; } set { _appExitCode = value; } }
        public bool PixelspacingExists { get { return _pixelspacingExists; } set { _pixelspacingExists = value; } }
        public String ImageOriginPath { get { return _imageOriginPath; } set { _imageOriginPath = value; } }

        public ImageEditConfigModel()
        {
            // Defaults are applied first; _configFullPath stays null until Load runs.
            Initialize();
            _configDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
        }

        public bool Load()
        {
            var isSuccess = false;
            // This is the only place the file path is assigned.
            _configFullPath = Path.Combine(_configDir, "ImageEdit.config");

            try
            {
                if (!File.Exists(_configFullPath))
                {
                    Log.Debug("Config file does not exist. Skip to load a config file.");
                    // Returns false; the finally block then also records _configLoaded as false.
                    return isSuccess;
                }

                var xmlDoc = new XmlDocument();
                xmlDoc.Load(_configFullPath);
                var configNode = xmlDoc.GetElementsByTagName("config").FirstOrDefault();

                if (configNode != null)
                {
                    foreach (XmlNode node in configNode.ChildNodes)
                    {
                        // The first attribute of each child under "config" is used as the section
                        // name; children that are not "Common" are skipped.
                        if (node.Attributes[0].Value == "Common")
                        {
                            ReadNode(node.SelectNodes("item"));
                        }
                    }
                }

                isSuccess = true;
            }
            catch (Exception ex)
            {
                // Any failure while reading or parsing, including a malformed bool in ReadNode, is
                // logged and makes Load return false.
                Log.Error(ex);
                isSuccess = false;
            }
            finally
            {
                _configLoaded = isSuccess;
            }

            return _configLoaded;
        }
        /// <summary>
        /// Loads the file first and then overwrites both flags with the arguments, so the caller's
        /// values win even when loading fails.
        /// </summary>
        public bool Load(bool dontAskAutoSave, bool isAutoSave)
        {
            var isSuccess = Load();
            DontAskAutoSave = dontAskAutoSave;
            IsAutoSave = isAutoSave;

            return isSuccess;
        }

        /// <summary>
        /// _configFullPath is set only by Load, so Load must run first. Otherwise saving fails and
        /// returns false.
        /// </summary>
        public bool Save()
        {
            try
            {
                if (!Directory.Exists(_configDir))
                {
                    Directory.CreateDirectory(_configDir);
                }

                Log.Debug("Start to save config");

                // A file that exists but was not loaded successfully is overwritten without a
                // backup.
                if (_configLoaded)
                {
                    CreateBackup();
                }

                return CreateXMLConfig();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
            finally
            {
                Log.Debug("End to save config");
            }
        }

        /// <summary>
        /// In each item, the first attribute is the key and the second the value; unknown keys are
        /// ignored, and bool.Parse throws on anything other than true or false, which aborts the
        /// rest of the list.
        /// </summary>
        private void ReadNode(XmlNodeList nodeList)
        {
            try
            {
                foreach (XmlNode node in nodeList)
                {
                    switch (node.Attributes[0].Value)
                    {
                        case "DontAskAutoSave":
                            DontAskAutoSave = bool.Parse(node.Attributes[1].Value);
                            break;
                        case "IsAutoSave":
                            IsAutoSave = bool.Parse(node.Attributes[1].Value);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// CurrentMode and ImageOriginPath are not reset here and keep their type defaults.
        /// </summary>
        private void Initialize()
        {
            _configLoaded = false;
            _appExitCode = ExitCodeType.NORMAL;
            DontAskAutoSave = false;
            IsAutoSave = false;
            _pixelspacingExists = false;
        }

        /// <summary>
        /// Builds config &gt; Common &gt; two items and replaces the whole file, so keys this class
        /// does not write are lost.
        /// </summary>
        private bool CreateXMLConfig()
        {
            try
            {
                var configElement = new XElement("config");
                var commonElement = CreateElement(ConfigType.Common);

                commonElement.Add(CommonUtility.CreateElement("DontAskAutoSave", DontAskAutoSave));
                commonElement.Add(CommonUtility.CreateElement("IsAutoSave", IsAutoSave));

                configElement.Add(commonElement);

                configElement.Save(_configFullPath);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void CreateBackup()
        {
            // Copies the current file to ImageEditBackup.config in the same folder before Save
            // rewrites it.
            var backupPath = Path.Combine(_configDir, "ImageEditBackup.config");

            CommonUtility.CreateCopyFile(_configFullPath, backupPath, true);
        }
        private XElement CreateElement(ConfigType type)
        {
            return CommonUtility.CreateElement(type.ToString());
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only marks the instance as disposed; there are no resources to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
        }
    }
}
