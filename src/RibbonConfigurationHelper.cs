/*
 * Keeps the ribbon orientation in a per-user config file whose first line is an Orientation name.
 * The file lives in the UI write folder, and GetAndEnsureRibbonConfigWritePath creates it on
 * demand by copying the shipped default from the UI directory. ResetOrientation deletes it, so the
 * next access recreates it from the default.
 */
using System;
using System.IO;
using System.Windows.Controls;

using CSharpUtilities;
using ManagedServices;
using WPFCustomControls;


namespace MaxWpfContent
{
    public abstract class RibbonConfigurationHelper
    {
        public static readonly string DefaultConfigFilename = "DefaultManaged" + MaxRibbonControl.RibbonSchemeExtention;
        public static readonly string ConfigFilename = "MaxManaged" + MaxRibbonControl.RibbonSchemeExtention;

        #region Public methods

        public static Orientation GetCurrentRibbonOrientationSetting()
        {
            return GetRibbonOrientationSetting(GetAndEnsureRibbonConfigWritePath());
        }

        public static Orientation GetRibbonOrientationSetting(string aPath)
        {
            // Horizontal is also the result when the first line is missing or is not an
            // Orientation name. For example, "Vertical" parses to Orientation.Vertical, while an
            // empty file gives a null line, Enum.Parse throws, and Horizontal is kept.
            Orientation result = Orientation.Horizontal; // Default value if read fails
            using (StreamReader sr = new StreamReader(aPath))
            {
                try
                {
                    string line = sr.ReadLine();
                    result = (Orientation)Enum.Parse(typeof(Orientation), line);
                }
                catch (Exception)
                {
                    // Just use default layout if there is a problem reading file
                }
            }

            return result;
        }

        public static void SetCurrentRibbonOrientationSetting(Orientation orientation)
        {
            SetRibbonOrientationSetting(orientation, GetAndEnsureRibbonConfigWritePath());
        }

        public static void SetRibbonOrientationSetting(Orientation orientation, string aPath)
        {
            GetAndEnsureRibbonConfigWritePath(); // Ensure we some config file before we write on top of it.
            // A StreamWriter opened without append replaces the whole file, so afterwards the file
            // holds only the enum name, e.g. Vertical, with no trailing newline.
            using (StreamWriter sw = new StreamWriter(aPath))
            {
                try
                {
                    sw.Write(orientation);
                }
                catch (Exception)
                {
                    // If we fail to write, just let the layout as it is
                }
            }
        }

        public static string GetAndEnsureRibbonConfigWritePath()
        {
            string ribbonConfigWritePath = GetRibbonConfigWritePath();
            if (!File.Exists(ribbonConfigWritePath))
            {
                FileUtilities.CopyAndMakeWriteable(Path.Combine(PathSDK.GetDirectoryPath(PathSDK.DirectoryID.DirectoryID_UI),
                    DefaultConfigFilename), ribbonConfigWritePath);
            }

            return ribbonConfigWritePath;
        }

        internal static string GetRibbonConfigWritePath()
        {
            return Path.Combine(ManagedServices.PathSDK.GetUiWritePath(), ConfigFilename);
        }

        /// <summary>
        /// Deleting the user copy makes the next GetAndEnsureRibbonConfigWritePath copy the default
        /// again. A failed delete is ignored, and the stored orientation stays.
        /// </summary>
        public static void ResetOrientation()
        {
            if (File.Exists(GetRibbonConfigWritePath()))
            {
                try
                {
                    File.Delete(GetRibbonConfigWritePath());
                }
                catch (Exception)
                { // Current user can not delete the file, comitt to vuture orientation.
                }
            }
        }
        #endregion
    }

}
