// Stand-in for the maker's library lorrevia.com.Bridge.Common (not available): product folders, message
// resources and the log writer. No message texts ship: a message is written as its code and its values.
using System;
using System.IO;

namespace lorrevia.com.Bridge.Common
{
    public static class BRGEnvironments
    {
        /// <summary>Product root: the folder named by LORREVIA_ROOT, else CommonApplicationData\lorrevia.com.</summary>
        public static string RootFolderPath
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("LORREVIA_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "lorrevia.com");
                }
                return root;
            }
        }

        /// <summary>A folder of one system under the root (for example DTS/INI), created when missing.</summary>
        public static DirectoryInfo GetSystemFolder(string inSystemCD, string inSubFolder)
        {
            DirectoryInfo folder = new DirectoryInfo(Path.Combine(RootFolderPath, inSystemCD, inSubFolder));
            folder.Create();
            return folder;
        }

        public static string ComputerName
        {
            get { return Environment.MachineName; }
        }
    }

    /// <summary>A message table; here a message is its code followed by its values.</summary>
    public abstract class ResourceBase
    {
        public string ResourceName { get; private set; }

        protected ResourceBase(string inResourceName)
        {
            ResourceName = inResourceName;
        }

        public virtual string GetMessage(int inMessageCD, string[] inValues)
        {
            return FormatMessage(inMessageCD, inValues);
        }

        /// <summary>A message as its code and its values: "[code] value | value".</summary>
        public static string FormatMessage(int inMessageCD, string[] inValues)
        {
            string text = "[" + inMessageCD.ToString() + "]";
            if (inValues != null && inValues.Length > 0)
            {
                text += " " + string.Join(" | ", inValues);
            }
            return text;
        }
    }

    public static class INIResource
    {
        /// <summary>No resource placeholders ship, so the text comes back as it is.</summary>
        public static string ReplaceResourceString(string inText)
        {
            return inText;
        }
    }

    /// <summary>Writes every message, whatever its resource, to &lt;root&gt;/&lt;system&gt;/Log/&lt;ModuleName&gt;_yyyyMMdd.log.</summary>
    public class BRGLogWriter
    {
        private static readonly object s_Lock = new object();
        private static BRGLogWriter s_First;

        public static BRGLogWriter FirstBRGLogWriter
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_First == null)
                    {
                        s_First = new BRGLogWriter("DTS", AppDomain.CurrentDomain.FriendlyName);
                    }
                    return s_First;
                }
            }
        }

        public string SystemCD { get; private set; }
        public string ModuleName { get; private set; }
        public bool OmitSubModuleInEventLog { get; set; }

        public BRGLogWriter(string inSystemCD, string inModuleName)
        {
            SystemCD = inSystemCD;
            ModuleName = Path.GetFileNameWithoutExtension(inModuleName);
            lock (s_Lock)
            {
                if (s_First == null)
                {
                    s_First = this;
                }
            }
        }

        public void WriteLogInformationMessage(string inSubModule, string inSubModule2, ResourceBase inResource, int inMessageCD, string[] inValues)
        {
            WriteLog("INFO", inSubModule, inSubModule2, inResource, inResource.GetMessage(inMessageCD, inValues));
        }

        public void WriteLogWarningMessage(string inSubModule, string inSubModule2, ResourceBase inResource, int inMessageCD, string[] inValues)
        {
            WriteLog("WARN", inSubModule, inSubModule2, inResource, inResource.GetMessage(inMessageCD, inValues));
        }

        public void WriteLogErrorMessage(string inSubModule, string inSubModule2, ResourceBase inResource, int inMessageCD, string[] inValues)
        {
            WriteLog("ERROR", inSubModule, inSubModule2, inResource, inResource.GetMessage(inMessageCD, inValues));
        }

        public void WriteLog(string inLevel, string inSubModule, string inSubModule2, ResourceBase inResource, string inText)
        {
            string path = Path.Combine(BRGEnvironments.GetSystemFolder(SystemCD, "Log").FullName, ModuleName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            string line = string.Format("{0:yyyy/MM/dd HH:mm:ss.fff}\t{1}\t{2}\t{3}\t{4}", DateTime.Now, inLevel, inSubModule, inSubModule2, inText);
            lock (s_Lock)
            {
                File.AppendAllText(path, line + Environment.NewLine);
            }
        }
    }
}
