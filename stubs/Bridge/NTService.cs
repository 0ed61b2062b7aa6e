// Stand-in for the maker's library lorrevia.com.Bridge.Common (not available): the Windows-service
// framework the download service is built on (run here under Mono's mono-service), and a process runner.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace lorrevia.com.Bridge.Common
{
    public static class BRGEnvironments_Service
    {
        /// <summary>Start argument that asks for the quick-start wait.</summary>
        public const string Argument_QuickStart = "/QuickStart";
        /// <summary>Service name of the UCS Condition service.</summary>
        public const string UCSConditionSRV = "UCS Condition Service";
    }

    public static class NTService
    {
        /// <summary>The installed service of that name; no Windows service manager runs here, so none is known.</summary>
        public static ServiceController GetNTService(string inServiceName)
        {
            return null;
        }
    }

    public class NTServiceEventArgs : CancelEventArgs { }
    public class NTServiceThreadCheckEventArgs : EventArgs { }
    public class NTServiceStopRequestEventArgs : EventArgs { }

    public abstract class NTServiceQueueInstance { }

    public abstract class NTServiceQueueWorker
    {
        public NTServiceQueueBase Service { get; private set; }

        protected NTServiceQueueWorker(NTServiceQueueBase inService)
        {
            Service = inService;
        }

        public abstract void ExecQueue(NTServiceQueueInstance inInstance);
    }

    public class NTServiceBase : ServiceBase
    {
        public string SystemCD { get; private set; }
        public ResourceBase Resource { get; private set; }
        protected BRGLogWriter LogWriter { get; private set; }

        public NTServiceBase() { }

        public NTServiceBase(string inSystemCD, ResourceBase inResource)
        {
            SystemCD = inSystemCD;
            Resource = inResource;
            LogWriter = new BRGLogWriter(inSystemCD, inResource.ResourceName);
        }

        /// <summary>Logs a start-up failure when no service instance exists.</summary>
        public static void WriteExceptionMessage(string inSystemCD, ResourceBase inResource, Exception inException)
        {
            new BRGLogWriter(inSystemCD, inResource.ResourceName).WriteLog("ERROR", "Main", null, inResource, UserException.GetExceptionMessage(inException));
        }

        public void WriteExceptionMessage(Exception inException)
        {
            LogWriter.WriteLog("ERROR", ServiceName, null, Resource, UserException.GetExceptionMessage(inException));
        }

        public void WriteDebugMessage(string inText)
        {
            LogWriter.WriteLog("DEBUG", ServiceName, null, Resource, inText);
        }

        public void WriteInformationMessage(int inMessageCD, params string[] inValues)
        {
            LogWriter.WriteLogInformationMessage(ServiceName, null, Resource, inMessageCD, inValues);
        }

        public void WriteWarningMessage(int inMessageCD, params string[] inValues)
        {
            LogWriter.WriteLogWarningMessage(ServiceName, null, Resource, inMessageCD, inValues);
        }

        public void WriteErrorMessage(int inMessageCD, params string[] inValues)
        {
            LogWriter.WriteLogErrorMessage(ServiceName, null, Resource, inMessageCD, inValues);
        }

        public void WriteInformationMessage(string inThreadID, string inOwnerCD, int inMessageCD, params string[] inValues)
        {
            LogWriter.WriteLogInformationMessage(inThreadID, inOwnerCD, Resource, inMessageCD, inValues);
        }

        public void WriteWarningMessage(string inThreadID, string inOwnerCD, int inMessageCD, params string[] inValues)
        {
            LogWriter.WriteLogWarningMessage(inThreadID, inOwnerCD, Resource, inMessageCD, inValues);
        }

        public void WriteErrorMessage(string inThreadID, string inOwnerCD, int inMessageCD, params string[] inValues)
        {
            LogWriter.WriteLogErrorMessage(inThreadID, inOwnerCD, Resource, inMessageCD, inValues);
        }
    }

    /// <summary>
    /// A service whose control thread runs InitializeEvent, waits ServiceStartWaitSeconds, runs MonitorStartEvent,
    /// starts WorkerThreadCount queue workers, then calls CheckEnqueue, MonitorEvent and ThreadCheckEvent at their intervals.
    /// </summary>
    public abstract class NTServiceQueueBase : NTServiceBase
    {
        private readonly Queue<NTServiceQueueInstance> m_Queue = new Queue<NTServiceQueueInstance>();
        private readonly ManualResetEvent m_StopEvent = new ManualResetEvent(false);
        private readonly List<Thread> m_Threads = new List<Thread>();
        private string[] m_StartArguments = new string[0];

        public int ServiceStartWaitSeconds { get; set; }
        public int WorkerThreadCount { get; set; }
        public int WorkerThreadIntervalMilliseconds { get; set; }
        public int CheckEnqueueIntervalMilliseconds { get; set; }
        public int MonitorEventIntervalSeconds { get; set; }
        public bool StopRequested { get; private set; }

        protected NTServiceQueueBase() { }

        protected NTServiceQueueBase(string inSystemCD, ResourceBase inResource) : base(inSystemCD, inResource)
        {
            WorkerThreadCount = 1;
            WorkerThreadIntervalMilliseconds = 1000;
            CheckEnqueueIntervalMilliseconds = 60000;
            MonitorEventIntervalSeconds = 60;
        }

        public virtual void InitializeEvent(object sender, NTServiceEventArgs e) { }
        public virtual void MonitorStartEvent(object sender, NTServiceEventArgs e) { }
        public virtual void MonitorEvent(object sender, NTServiceEventArgs e) { }
        public abstract NTServiceQueueWorker GetQueueWorker();
        public virtual void CheckEnqueue() { }
        public virtual void ThreadCheckEvent(object sender, NTServiceThreadCheckEventArgs e) { }
        public virtual void StopRequestEvent(object sender, NTServiceStopRequestEventArgs e) { }

        public bool CheckStartArguments(string inArgument)
        {
            return m_StartArguments.Contains(inArgument, StringComparer.OrdinalIgnoreCase);
        }

        public void Enqueue(NTServiceQueueInstance inInstance)
        {
            lock (m_Queue)
            {
                m_Queue.Enqueue(inInstance);
            }
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        private static extern int kill(int inProcessID, int inSignal);

        /// <summary>
        /// Stops this service (from another thread, since the caller may be one the stop waits for). Under mono-service
        /// the stop is asked of mono-service with SIGTERM, as a stop from outside is: it runs OnStop, removes its lock
        /// file and ends the process.
        /// </summary>
        public void StopMyService()
        {
            if (Path.GetFileName(Environment.GetCommandLineArgs()[0]) == "mono-service.exe")
            {
                kill(Process.GetCurrentProcess().Id, 15);
                return;
            }
            new Thread(Stop).Start();
        }

        protected override void OnStart(string[] args)
        {
            m_StartArguments = args ?? new string[0];
            doStartThread(doControl);
        }

        protected override void OnStop()
        {
            StopRequested = true;
            StopRequestEvent(this, new NTServiceStopRequestEventArgs());
            m_StopEvent.Set();
            Thread[] threads;
            lock (m_Threads)
            {
                threads = m_Threads.ToArray();
            }
            foreach (Thread thread in threads.Where(t => t != Thread.CurrentThread))
            {
                thread.Join(TimeSpan.FromSeconds(60));
            }
        }

        private void doStartThread(ThreadStart inStart)
        {
            Thread thread = new Thread(inStart) { IsBackground = true };
            lock (m_Threads)
            {
                m_Threads.Add(thread);
            }
            thread.Start();
        }

        private void doControl()
        {
            try
            {
                NTServiceEventArgs e = new NTServiceEventArgs();
                InitializeEvent(this, e);
                if (!e.Cancel)
                {
                    if (m_StopEvent.WaitOne(ServiceStartWaitSeconds * 1000))
                    {
                        return;
                    }
                    MonitorStartEvent(this, e);
                }
                if (e.Cancel)
                {
                    StopMyService();
                    return;
                }
                for (int i = 0; i < WorkerThreadCount; i++)
                {
                    NTServiceQueueWorker worker = GetQueueWorker();
                    doStartThread(() => doWork(worker));
                }
                DateTime nextCheckEnqueue = DateTime.UtcNow;
                DateTime nextMonitor = DateTime.UtcNow;
                while (!StopRequested)
                {
                    if (DateTime.UtcNow >= nextCheckEnqueue)
                    {
                        CheckEnqueue();
                        nextCheckEnqueue = DateTime.UtcNow.AddMilliseconds(CheckEnqueueIntervalMilliseconds);
                    }
                    if (DateTime.UtcNow >= nextMonitor)
                    {
                        MonitorEvent(this, new NTServiceEventArgs());
                        nextMonitor = DateTime.UtcNow.AddSeconds(MonitorEventIntervalSeconds);
                    }
                    ThreadCheckEvent(this, new NTServiceThreadCheckEventArgs());
                    m_StopEvent.WaitOne(100);
                }
            }
            catch (Exception exception)
            {
                WriteExceptionMessage(exception);
                StopMyService();
            }
        }

        private void doWork(NTServiceQueueWorker inWorker)
        {
            while (!StopRequested)
            {
                NTServiceQueueInstance instance = null;
                lock (m_Queue)
                {
                    if (m_Queue.Count > 0)
                    {
                        instance = m_Queue.Dequeue();
                    }
                }
                if (instance == null)
                {
                    m_StopEvent.WaitOne(WorkerThreadIntervalMilliseconds);
                    continue;
                }
                try
                {
                    inWorker.ExecQueue(instance);
                }
                catch (Exception exception)
                {
                    WriteExceptionMessage(exception);
                }
            }
        }
    }

    /// <summary>Runs a command and waits for it, capturing its standard output and error.</summary>
    public class ProcessRedirect : IDisposable
    {
        private readonly Process m_Process = new Process();

        public ProcessStartInfo StartInfo { get { return m_Process.StartInfo; } }
        public int ExitCode { get; private set; }
        public string StandardOutputMessage { get; private set; }
        public string StandardErrorMessage { get; private set; }

        public ProcessRedirect(bool inRedirectStandardOutput, bool inRedirectStandardError)
        {
            StartInfo.UseShellExecute = false;
            StartInfo.CreateNoWindow = true;
            StartInfo.RedirectStandardOutput = inRedirectStandardOutput;
            StartInfo.RedirectStandardError = inRedirectStandardError;
        }

        /// <summary>Starts the command and returns once it has ended.</summary>
        public bool Start()
        {
            m_Process.Start();
            System.Threading.Tasks.Task<string> error = StartInfo.RedirectStandardError ? m_Process.StandardError.ReadToEndAsync() : null;
            StandardOutputMessage = StartInfo.RedirectStandardOutput ? m_Process.StandardOutput.ReadToEnd() : null;
            StandardErrorMessage = (error != null) ? error.Result : null;
            m_Process.WaitForExit();
            ExitCode = m_Process.ExitCode;
            return true;
        }

        public void Dispose()
        {
            m_Process.Dispose();
        }
    }
}
