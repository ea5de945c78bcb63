/*
 * Holds the viewer's user settings and tool-button switches in one shared instance, and stores
 * part of them as XML in a Config folder under the application base directory. Load creates that
 * folder, resets every setting to its default, and then replaces the defaults with values from
 * view.config when that file exists. It also records whether reading succeeded. Save copies the
 * current file to backup.config only after a successful load, then rewrites view.config from six
 * settings. Tool flags are set together through SetToolBtnEnabled and read singly or as
 * OR-combined groups, and Dispose removes the temp folders.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using DataModule;
using LogModule;
using UtilityModule;

namespace ConfigModule
{
    /// <summary>
    /// Call Load before reading settings, because until Initialize runs the flags and settings hold
    /// their field defaults: false, zero or null.
    /// </summary>
    public class ConfigModel : IDisposable
    {
        #region Constants
        /// <summary> Config save path </summary>
        private readonly string CONFIGPATH;

        /// <summary> Config file name </summary>
        private const string CONFIGNAME = "view.config";

        /// <summary> Config backup file name </summary>
        private const string CONFIGNAME_BACKUP = "backup.config";

        #endregion

        #region Singleton
        /// <summary>
        /// Created by the static field initializer, so every caller of Handle gets this instance
        /// and its paths are fixed when the type is first used.
        /// </summary>
        private static readonly ConfigModel _handle = new ConfigModel();

        public static ConfigModel Handle { get { return _handle; } }
        #endregion Singleton

        #region Properties
        /// <summary>
        /// Static members shared by the whole process rather than per instance; Dispose resets Args
        /// to null.
        /// </summary>
        public static string[] Args = null;
        public static bool IsAppCall { get; set; }
        public static ErrorType Error { get; set; }

        /// <summary> Current image temp path </summary>
        public string TempImagePath { get { return _tempImagePath; } }
        /// <summary>
        /// Points to the Temp folder; TempConfigPath and TempCapturePath lie inside it.
        /// </summary>
        private readonly string _tempImagePath;

        /// <summary> Current config temp path </summary>
        public string TempConfigPath { get { return _tempConfigPath; } }
        private readonly string _tempConfigPath;

        /// <summary> Capture image temp path </summary>
        public string TempCapturePath { get { return _tempCapturePath; } }
        private readonly string _tempCapturePath;    // 지정된 경로는 변경 될 수 있으므로 재변환 없이 사용해야함

        /// <summary> Previous used overlay color </summary>
        public string OverlayBrush
        {
            get { return _overlayBrush; }
            set { _overlayBrush = value; }
        }
        private string _overlayBrush;

        /// <summary>
        /// Setting this property also recomputes LineThicknessNum, so assign through the property
        /// and not the field, or the two will disagree.
        /// </summary>
        public LineThicknessType LineThickness
        {
            get { return _lineThickness; }
            set
            {
                _lineThickness = value;
                ChangeOverlayThickness();
            }
        }
        private LineThicknessType _lineThickness;

        /// <summary>
        /// Read-only numeric thickness derived from LineThickness by ChangeOverlayThickness; it is
        /// zero until LineThickness is first assigned.
        /// </summary>
        public double LineThicknessNum { get { return _lineThicknessNum; } }
        private double _lineThicknessNum;

        /// <summary> Image prev, next button use </summary>
        public bool IsPrevNextBtnEnabled
        {
            get { return _isPrevNextBtnEnabled; }
            set { _isPrevNextBtnEnabled = value; }
        }
        private bool _isPrevNextBtnEnabled;

        /// <summary> Auto save Overlay use </summary>
        public bool IsAutoSaveEnabled
        {
            get { return _isAutoSaveEnabled; }
            set { _isAutoSaveEnabled = value; }
        }
        private bool _isAutoSaveEnabled;

        /// <summary> Free Draw is default value </summary>
        public bool IsFreeDrawDefault
        {
            get { return _isFreeDrawDefault; }
            set { _isFreeDrawDefault = value; }
        }
        private bool _isFreeDrawDefault;

        /// <summary> Right button type </summary>
        public RightBtnType SelectedRightBtnType
        {
            get { return _selectedRightBtnType; }
            set { _selectedRightBtnType = value; }
        }
        private RightBtnType _selectedRightBtnType;

        /// <summary> Thumbnail expanded/ collapsed </summary>
        public bool ThumbnailCollapsed
        {
            get { return _thumbnailCollapsed; }
            set { _thumbnailCollapsed = value; }
        }
        private bool _thumbnailCollapsed;

        /// <summary> Is config load success? </summary>
        private bool _configLoaded;

        /// <summary> Is panning tool use enabled</summary>
        public bool IsPanningEnabled { get { return _isPanningEnabled; } }
        /// <summary>
        /// The backing flags for the tool buttons are written only by SetToolBtnEnabled; the group
        /// properties OR them, so a group counts as enabled when any one of its members is.
        /// </summary>
        private bool _isPanningEnabled;

        /// <summary> Is zoom tool use enabled</summary>
        public bool IsZoomEnabled { get { return _isZoomEnabled; } }
        private bool _isZoomEnabled;

        /// <summary> Are Panning & Zoom tool use enabled</summary>
        public bool IsPanningZoomEnabled { get { return _isPanningEnabled | _isZoomEnabled; } }

        /// <summary> Is windowing tool use enabled</summary>
        public bool IsWindowingEnabled { get { return _isWindowingEnabled; } }
        private bool _isWindowingEnabled;

        /// <summary> Is invert tool use enabled</summary>
        public bool IsInvertEnabled { get { return _isInvertEnabled; } }
        private bool _isInvertEnabled;

        /// <summary> Is sharpen tool use enabled</summary>
        public bool IsSharpenEnabled { get { return _isSharpenEnabled; } }
        private bool _isSharpenEnabled;

        /// <summary> Are image processing tool use enabled</summary>
        public bool IsImageProcessingEnabled { get { return _isWindowingEnabled | _isInvertEnabled | _isSharpenEnabled; } }

        /// <summary> Is length tool use enabled</summary>
        public bool IsLengthEnabled { get { return _isLengthEnabled; } }
        private bool _isLengthEnabled;

        /// <summary> Is multi legth tool use enabled</summary>
        public bool IsMultiLengthEnabled { get { return _isMultiLengthEnabled; } }
        private bool _isMultiLengthEnabled;

        /// <summary> Is FreeDraw tool use enabled</summary>
        public bool IsFreeDrawEnabled { get { return _isFreeDrawEnabled; } }
        private bool _isFreeDrawEnabled;

        /// <summary> Is overlay color use enabled</summary>
        public bool IsOverlayColorEnabled { get { return _isOverlayColorEnabled; } }
        private bool _isOverlayColorEnabled;

        /// <summary> Is overlay thickness tool use enabled</summary>
        public bool IsOverlayThicknessEnabled { get { return _isOverlayThicknessEnabled; } }
        private bool _isOverlayThicknessEnabled;

        /// <summary> Are overlay tool use enabled</summary>
        public bool IsOverlayEnabled { get { return _isLengthEnabled | _isMultiLengthEnabled | _isFreeDrawEnabled | _isOverlayColorEnabled | _isOverlayThicknessEnabled; } }

        /// <summary> Is right rotate tool use enabled</summary>
        public bool IsRRotateEnabled { get { return _isRRotateEnabled; } }
        private bool _isRRotateEnabled;

        /// <summary> Is left rotate tool use enabled</summary>
        public bool IsLRotateEnabled { get { return _isLRotateEnabled; } }
        private bool _isLRotateEnabled;

        /// <summary> Is horizontal flip tool use enabled</summary>
        public bool IsHFlipEnabled { get { return _isHFlipEnabled; } }
        private bool _isHFlipEnabled;

        /// <summary> Is vertical flip tool use enabled</summary>
        public bool IsVFlipEnabled { get { return _isVFlipEnabled; } }

        private bool _isVFlipEnabled;

        /// <summary> Are rotate/ flip tool use enabled</summary>
        public bool IsRotateEnabled { get { return _isRRotateEnabled | _isLRotateEnabled | _isHFlipEnabled | _isVFlipEnabled; } }

        /// <summary> Is refresh tool use enabled</summary>
        public bool IsRefreshEnabled { get { return _isRefreshEnabled; } }
        private bool _isRefreshEnabled;

        /// <summary> Is refreshAll overlay tool use enabled</summary>
        public bool IsRefreshAllEnabled { get { return _isRefreshAllEnabled; } }
        private bool _isRefreshAllEnabled;

        /// <summary> Is save tool use enabled</summary>
        public bool IsSaveEnabled { get { return _isSaveEnabled; } }
        private bool _isSaveEnabled;

        /// <summary> Is origin image load </summary>
        public bool IsOriginImageLoad { get; set; }

        #endregion

        /// <summary>
        /// Config Model constructor
        /// </summary>
        public ConfigModel()
        {
            IsOriginImageLoad = false;
            // All four paths are built from the base directory, so config and temp data follow the
            // install location rather than the working directory.
            CONFIGPATH = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
            _tempImagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp");
            _tempConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "Config");
            _tempCapturePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp", "Capture");
        }
        #region Public Method
        /// <summary>
        /// Release all resources
        /// </summary>
        public void Dispose()
        {
            // Passes true so the managed cleanup in Dispose(bool) runs.
            Dispose(true);
        }

        /// <summary>
        /// Load Config
        /// </summary>
        public bool Load()
        {
            try
            {
                // Ensures the Config folder exists before anything else, so a later Save can write
                // into it even when no file was read.
                GetConfigPath();
                Log.Debug("Start to load config");
                // Defaults are applied first so that any item missing from the file, or the whole
                // file being absent, leaves a usable value.
                Initialize();

                // A missing file returns false but keeps the defaults from Initialize, so false
                // here means "nothing loaded", not an unusable model.
                return LoadConfig();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
            finally
            {
                Log.Debug("End to load config");
            }
        }
        /// <summary>
        /// Save Config
        /// </summary>
        public bool Save()
        {
            try
            {
                Log.Debug("Start to save config");
                // The backup is taken only when the last load succeeded. A missing or unreadable
                // view.config is therefore never copied over an existing backup.config.
                if (_configLoaded)
                {
                    CreateBackup();
                }

                // Exceptions from the backup copy or the XML write land in the catch below and
                // become a false result.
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
        /// Set Toolbtn Enabled
        /// </summary>
        public void SetToolBtnEnabled(bool isPanningEnabled = true,
            bool isZoomEnabled = true,
            bool isWindowingEnabled = true,
            bool isInvertEnabled = true,
            bool isSharpenEnabled = true,
            bool isLengthEnabled = true,
            bool isMultiLengthEnabled = true,
            bool isFreeDrawEnabled = true,
            bool isOverlayColorEnabled = true,
            bool isOverlayThicknessEnabled = true,
            bool isRRotateEnabled = true,
            bool isLRotateEnabled = true,
            bool isHFlipEnabled = true,
            bool isVFlipEnabled = true,
            bool isRefreshEnabled = true,
            bool isRefreshAllEnabled = true,
            bool isSaveEnabled = true)
        {
            // Each argument defaults to true, so calling with no arguments enables every tool, and
            // named arguments switch off only the ones given.
            _isPanningEnabled = isPanningEnabled;
            _isZoomEnabled = isZoomEnabled;
            _isWindowingEnabled = isWindowingEnabled;
            _isInvertEnabled = isInvertEnabled;
            _isSharpenEnabled = isSharpenEnabled;
            _isLengthEnabled = isLengthEnabled;
            _isMultiLengthEnabled = isMultiLengthEnabled;
            _isFreeDrawEnabled = isFreeDrawEnabled;
            _isOverlayColorEnabled = isOverlayColorEnabled;
            _isOverlayThicknessEnabled = isOverlayThicknessEnabled;
            _isRRotateEnabled = isRRotateEnabled;
            _isLRotateEnabled = isLRotateEnabled;
            _isHFlipEnabled = isHFlipEnabled;
            _isVFlipEnabled = isVFlipEnabled;
            _isRefreshEnabled = isRefreshEnabled;
            _isRefreshAllEnabled = isRefreshAllEnabled;
            _isSaveEnabled = isSaveEnabled;
        }
        #endregion Public Method

        #region Private Method
        private void Initialize()
        {
            // Assigned through the property so that LineThicknessNum is derived at the same time.
            LineThickness = LineThicknessType.Default;
            // Stored as the brush's string form, the same string that ReadNode restores from the
            // file and CreateXMLConfig writes back.
            OverlayBrush = Brushes.Blue.ToString();
            IsPrevNextBtnEnabled = false;
            IsAutoSaveEnabled = true;
            IsFreeDrawDefault = true;
            SelectedRightBtnType = RightBtnType.Overlay;
            ThumbnailCollapsed = false;
            // 모두 사용가능하도록 default설정
            SetToolBtnEnabled();
        }

        private void GetConfigPath()
        {
            // Creating the folder is skipped when it already exists.
            if (!Directory.Exists(CONFIGPATH))
            {
                Directory.CreateDirectory(CONFIGPATH);
            }
        }

        private void ChangeOverlayThickness()
        {
            // Converts the enum value to the number used for drawing; the mapping belongs to
            // DataUtility.
            _lineThicknessNum = DataUtility.GetThicknessValue(_lineThickness);
        }

        /// <summary> Load config file </summary>
        private bool LoadConfig()
        {
            bool result = false;
            // The same file name is used by LoadConfig, CreateXMLConfig and CreateBackup, so the
            // three stay in step.
            string configpath = Path.Combine(CONFIGPATH, CONFIGNAME);

            try
            {
                // Returning here still runs the finally block, which leaves _configLoaded false.
                if (!File.Exists(configpath))
                {
                    Log.Debug("Config file does not exist. Skip to load a config file.");
                    return result;
                }

                XmlDocument xml_doc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities named in
                // the file.
                xml_doc.XmlResolver = null;
                xml_doc.Load(configpath);
                // Only the first config element is read. If there is none, the loop is skipped and
                // the load still counts as successful with default values.
                XmlNode confignode = xml_doc.GetElementsByTagName("config").FirstOrDefault();
                if (confignode != null)
                {
                    foreach (XmlNode tempnode in confignode.ChildNodes)
                    {
                        // The first attribute of each child names its section, and only "Common"
                        // is read. A child with no attributes throws here, and the catch turns
                        // that into a failed load.
                        switch (tempnode.Attributes[0].Value)
                        {
                            case "Common":
                                ReadNode(tempnode.SelectNodes("item"));
                                break;
                        }
                    }

                }
                // Reached only after every section has been read without an exception.
                result = true;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so Load sees a plain false from this
                // method.
                Log.Error(ex);
                result = false;
            }
            finally
            {
                // Set in finally so the flag matches the result on every path, including the early
                // return for a missing file.
                _configLoaded = result;
            }

            return _configLoaded;
        }

        /// <summary> Load node </summary>
        private void ReadNode(XmlNodeList nodeList)
        {
            try
            {
                foreach (XmlNode node in nodeList)
                {
                    // Each item carries its key in the first attribute and its value in the
                    // second; unknown keys fall to the default case and are ignored.
                    switch (node.Attributes[0].Value)
                    {
                        case "IsPrevNextBtnEnabled":
                            // bool.Parse accepts "True" or "False" in any letter case. Any other
                            // text throws, which fails the whole load, though items already read
                            // keep the values they were given.
                            IsPrevNextBtnEnabled = bool.Parse(node.Attributes[1].Value);
                            break;
                        case "IsAutoSaveEnabled":
                            IsAutoSaveEnabled = bool.Parse(node.Attributes[1].Value);
                            break;
                        case "IsFreeDrawDefault":
                            IsFreeDrawDefault = bool.Parse(node.Attributes[1].Value);
                            break;
                        case "SelectedRightBtnType":
                            // Save writes the enum as its integer, for example "1". Enum.Parse
                            // accepts such a numeric string as well as a member name, so the
                            // written value reads back.
                            SelectedRightBtnType = (RightBtnType)Enum.Parse(typeof(RightBtnType), node.Attributes[1].Value);
                            break;
                        case "OverlayBrush":
                            // Taken as stored text with no check that it names a valid color.
                            OverlayBrush = node.Attributes[1].Value;
                            break;
                        case "ThumbnailCollapsed":
                            ThumbnailCollapsed = bool.Parse(node.Attributes[1].Value);
                            break;
                        default:
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary> Create config file </summary>
        private bool CreateXMLConfig()
        {
            try
            {
                // Only the six items below are written, so line thickness and the tool-button
                // flags are not kept between runs.
                var doc = new XElement("config");

                // The section is named from the enum, so ConfigType.Common gives "Common", the
                // name LoadConfig looks for.
                var cm = CreateElement(ConfigType.Common);
                cm.Add(CommonUtility.CreateElement("IsPrevNextBtnEnabled", IsPrevNextBtnEnabled));
                cm.Add(CommonUtility.CreateElement("IsAutoSaveEnabled", IsAutoSaveEnabled));
                cm.Add(CommonUtility.CreateElement("IsFreeDrawDefault", IsFreeDrawDefault));
                cm.Add(CommonUtility.CreateElement("SelectedRightBtnType", (int)SelectedRightBtnType));
                cm.Add(CommonUtility.CreateElement("OverlayBrush", OverlayBrush));
                cm.Add(CommonUtility.CreateElement("ThumbnailCollapsed", ThumbnailCollapsed));

                doc.Add(cm);

                string configpath = Path.Combine(CONFIGPATH, CONFIGNAME);
                // Overwrites view.config in place; the copy made by CreateBackup beforehand is the
                // only earlier version kept.
                doc.Save(configpath);

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary> Create config backup file to recover after error </summary>
        private void CreateBackup()
        {
            string configpath = Path.Combine(CONFIGPATH, CONFIGNAME);
            string backuppath = Path.Combine(CONFIGPATH, CONFIGNAME_BACKUP);

            // Copies the last saved file to backup.config before it is rewritten, passing true to
            // the copy helper.
            CommonUtility.CreateCopyFile(configpath, backuppath, true);
        }

        /// <summary> Create XML Element </summary>
        private XElement CreateElement(ConfigType type)
        {
            // The element name is the enum member's name as returned by ToString.
            return CommonUtility.CreateElement(type.ToString());
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls return here, so the temp folders are deleted at most once per
            // instance.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Args is static, so clearing it affects every reader of ConfigModel.Args.
                Args = null;
                // Deletes the temp image folder and then the temp config folder inside it; the
                // capture folder is not passed to DeleteDirectory here.
                CommonUtility.DeleteDirectory(_tempImagePath);
                CommonUtility.DeleteDirectory(_tempConfigPath);
            }

            _disposed = true;
        }
        #endregion Private Method

        #region For IDisposable Method

        /// <summary>
        /// Set at the end of Dispose(bool) and checked at its start.
        /// </summary>
        protected bool _disposed = false;

        #endregion For IDisposable Method
    }
}
