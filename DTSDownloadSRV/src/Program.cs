/*
 * Builds a "DTS" system code and a resource object, hands both to one Service1 instance, and runs
 * it as a Windows service, reporting any exception that escapes to
 * NTServiceBase.WriteExceptionMessage.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Resource;
using System.ServiceProcess;

namespace DTSDownloadSRV
{
    /// <summary>
    /// メイン処理
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 当アプリケーションの名前
        /// </summary>
        public const string c_MyName = "DTSDownloadSRV";

        private static string s_SystemCD;
        private static ResourceBase s_Resource;

        /// <summary>
        /// メイン処理
        /// </summary>
        static void Main()
        {
            s_SystemCD = "DTS";

            // Created outside the try block, so an exception from this constructor is not reported
            // through WriteExceptionMessage.
            s_Resource = new DTSResource(c_MyName);
            try
            {
                ServiceBase[] ServicesToRun;
                ServicesToRun = new ServiceBase[] 
                { 
                    new Service1(s_SystemCD, s_Resource)
                };
                // Blocks until the service stops.
                ServiceBase.Run(ServicesToRun);
            }
            catch (Exception exp)
            {
                NTServiceBase.WriteExceptionMessage(s_SystemCD, s_Resource, exp);
            }
        }
    }
}
