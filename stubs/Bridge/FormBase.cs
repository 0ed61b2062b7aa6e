// Stand-in for the maker's library lorrevia.com.Bridge.Common (not available): the base of the settings
// program's forms (cursor and message boxes; a message shows its code and its values) and the path checks.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace lorrevia.com.Bridge.Common
{
    public class FormBase : Form
    {
        public void SetCursorWait()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void SetCursorNormal()
        {
            Cursor = Cursors.Default;
        }

        public void ExceptionMessage(Exception inException)
        {
            MessageBox.Show(this, UserException.GetExceptionMessage(inException), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ErrorMessage(int inMessageCD, params string[] inValues)
        {
            ResultMessage(MessageBoxButtons.OK, MessageBoxIcon.Error, inMessageCD, inValues);
        }

        public void InformationMessage(int inMessageCD, params string[] inValues)
        {
            ResultMessage(MessageBoxButtons.OK, MessageBoxIcon.Information, inMessageCD, inValues);
        }

        public DialogResult ResultMessage(MessageBoxButtons inButtons, MessageBoxIcon inIcon, int inMessageCD, params string[] inValues)
        {
            return MessageBox.Show(this, ResourceBase.FormatMessage(inMessageCD, inValues), Text, inButtons, inIcon);
        }
    }

    public enum CheckPathResultCode
    {
        OK,
        /// <summary>Valid once its %KEYWORD% parts are replaced at download time.</summary>
        TASKPATH_SECCESS,
        EMPTY,
        INVALID_CHAR,
        NOT_ROOTED,
        INVALID_FILENAME,
    }

    public static class FileControl
    {
        private const string c_Keyword = "%[A-Za-z]+%";

        public static CheckPathResultCode CheckFolderPath(string inFolderPath)
        {
            DirectoryInfo directory;
            return CheckFolderPath(inFolderPath, out directory);
        }

        /// <summary>A rooted folder path with no invalid characters.</summary>
        public static CheckPathResultCode CheckFolderPath(string inFolderPath, out DirectoryInfo outDirectoryInfo)
        {
            outDirectoryInfo = null;
            if (string.IsNullOrEmpty(inFolderPath))
            {
                return CheckPathResultCode.EMPTY;
            }
            string path = Regex.Replace(inFolderPath, c_Keyword, "X");
            if (path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return CheckPathResultCode.INVALID_CHAR;
            }
            if (!Path.IsPathRooted(path))
            {
                return CheckPathResultCode.NOT_ROOTED;
            }
            try
            {
                outDirectoryInfo = new DirectoryInfo(inFolderPath);
            }
            catch (Exception)
            {
                return CheckPathResultCode.INVALID_CHAR;
            }
            return (path == inFolderPath) ? CheckPathResultCode.OK : CheckPathResultCode.TASKPATH_SECCESS;
        }

        /// <summary>A folder as CheckFolderPath wants it and a file name that is a name (no folder part).</summary>
        public static CheckPathResultCode CheckFilePath(string inFolderPath, string inFileName)
        {
            CheckPathResultCode folder = CheckFolderPath(inFolderPath);
            if (folder != CheckPathResultCode.OK && folder != CheckPathResultCode.TASKPATH_SECCESS)
            {
                return folder;
            }
            if (string.IsNullOrEmpty(inFileName))
            {
                return CheckPathResultCode.EMPTY;
            }
            string name = Regex.Replace(inFileName, c_Keyword, "X");
            if (name.IndexOfAny(Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/' }).ToArray()) >= 0 || name == "." || name == "..")
            {
                return CheckPathResultCode.INVALID_FILENAME;
            }
            return (folder == CheckPathResultCode.OK && name == inFileName) ? CheckPathResultCode.OK : CheckPathResultCode.TASKPATH_SECCESS;
        }

        public static CheckPathResultCode CheckFilePath(string inFilePath, out FileInfo outFileInfo)
        {
            outFileInfo = null;
            if (string.IsNullOrEmpty(inFilePath))
            {
                return CheckPathResultCode.EMPTY;
            }
            CheckPathResultCode result = CheckFilePath(Path.GetDirectoryName(inFilePath), Path.GetFileName(inFilePath));
            if (result == CheckPathResultCode.OK)
            {
                outFileInfo = new FileInfo(inFilePath);
            }
            return result;
        }
    }
}
