/*
 * Hosts the watchdog server component as a Windows service or as a console program. OnStart checks
 * that the CrossFireServerComponentFramework service is running, then starts two timers. The first
 * retries ConnectToServer every second until the client-server connection opens, after which
 * StartProcess creates and connects the component. The second checks every 30 seconds that the
 * framework service is still running. A stopped framework service, a lost server connection or a
 * failed start each lead to OnStop and Stop, and OnStop tears everything down through CleanUp.
 * Every entry point except TraceSwitchEventHandler takes _lockObject, so those timer callbacks,
 * handlers, start and stop run one at a time.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;

using SoftwareHouse.CrossFire.Common.Core;
using SoftwareHouse.CrossFire.Common.ClientInterfaceLayer;

using Watchdog.NextGenConnectedProgram.ServerComponent.Server;

namespace Watchdog.NextGenConnectedProgram.ServerComponent.Host
{
    public class Service : ServiceBase
    {
        // Private Members
        private bool _started = false;
        private NameValueCollection _appSettings;
        /// <summary>
        /// Monitor locks are reentrant, so StartProcess can take this again inside ConnectToServer
        /// and go on to call OnStop on the same thread without deadlocking.
        /// </summary>
        private object _lockObject = new object();
        private Watchdog.NextGenConnectedProgram.ServerComponent.Server.ServerComponent _driverInstance;
        private ErrorLogger _traceLogger;
        /// <summary>
        /// Retries the connection every second, and is disposed and nulled once it succeeds, so it
        /// exists only until the component is loaded.
        /// </summary>
        private Timer _commTimer;
        /// <summary>
        /// Polls the framework service every 30 seconds while the service runs.
        /// </summary>
        private Timer _checkServiceTimer;
        /// <summary>
        /// Set by StartProcess only after Connect returns and cleared by CleanUp, so a retry tick
        /// that was already queued cannot start a second component.
        /// </summary>
        private bool _loaded = false;

        public Service()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on a background thread and returns when a line not starting with "t" is read, when
        /// input ends (ReadLine gives null), or after a "t" line once _started is false.
        /// RunAsConsole treats the end of this thread as the request to stop.
        /// </summary>
        private void ConsoleInput()
        {
            try
            {
                Console.WriteLine("Press any key to exit...");

                string input = Console.ReadLine();

                while (_started == true && input != null && input.StartsWith("t"))
                {
                    input = Console.ReadLine();
                }
            }
            catch (ThreadAbortException)
            {
            }
        }

        /// <summary>
        /// The wait loop polls every 100 ms and ends when the input thread ends or when _started
        /// turns false because a timer or handler called OnStop. A reader still blocked on input is
        /// then aborted. OnStop runs at the end in both cases, so after an internal stop it runs a
        /// second time.
        /// </summary>
        public void RunAsConsole(string[] args)
        {
            OnStart(args);

            Thread consoleInputThread = new Thread(new ThreadStart(ConsoleInput));
            consoleInputThread.IsBackground = true;
            consoleInputThread.Start();

            while (_started && consoleInputThread.IsAlive)
            {
                System.Threading.Thread.Sleep(100);
            }
            if (consoleInputThread.IsAlive)
            {
                consoleInputThread.Abort();
            }
            Console.WriteLine("RunAsConsole: Service Stopped, Press Enter to exit...");
            OnStop();
        }
        /// <summary>
        /// _started is set before any check so that RunAsConsole's wait loop has something to watch
        /// even if the framework check fails.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            lock (_lockObject)
            {
                _started = true;

                try
                {
                    _appSettings = ConfigurationManager.AppSettings;

                    if ((_appSettings != null) && (_appSettings.Count > 0))
                    {
                        // Setting LaunchDebugger to "1" in the app settings launches a debugger
                        // before anything else starts.
                        foreach (string settingKey in _appSettings.AllKeys)
                        {
                            if (settingKey.Equals("LaunchDebugger"))
                            {
                                if (_appSettings[settingKey].Equals("1"))
                                {
                                    Debugger.Launch();
                                }
                            }
                        }
                    }

                    bool serviceFound = false;

                    // Only a service with this exact name in the Running state counts;
                    // StartPending, Stopped or a missing service all leave serviceFound false.
                    ServiceController[] services = ServiceController.GetServices();

                    foreach (ServiceController sc in services)
                    {
                        if (sc.ServiceName == "CrossFireServerComponentFramework")
                        {
                            if (sc.Status == ServiceControllerStatus.Running)
                            {
                                serviceFound = true;
                                break;
                            }
                        }
                      
                    }
                    
                    // Verify that the CrossFire Server Component Service is Running Before Proceeding
                    if (serviceFound == true)
                    {
                        // A due time of 0 makes both callbacks fire at once on thread-pool
                        // threads; they wait on _lockObject until OnStart releases it.
                        _commTimer = new Timer(ConnectToServer, null, 0, 1000);
                        _checkServiceTimer = new Timer(CheckCrossFireServer, null, 0, 30000);
                    }
                    else
                    {
                        // Without the framework nothing is started: OnStop clears _started, which
                        // ends the console wait loop, and Stop asks the service control manager to
                        // stop the service.
                        Console.WriteLine("Error:  Service CrossFireServerComponentFramework is stopped.");
                        OnStop();
                        Stop();
                        ErrorLogger.WriteToDefaultLog("Error:  Service CrossFireServerComponentFramework is stopped.", EventLogEntryType.Error);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged; OnStart returns normally and _started stays true.
                    ErrorLogger.WriteToDefaultLog(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.OnStart().  Exception Details: {0}", ex.Message), EventLogEntryType.Error);
                }
            }
        }
        /// <summary>
        /// Clears _started before cleanup so RunAsConsole stops waiting. It is reached from the
        /// control manager and from several internal paths, and may run more than once.
        /// </summary>
        protected override void OnStop()
        {
            lock (_lockObject)
            {
                _started = false;

                try
                {
                    CleanUp(false);
                }
                catch (Exception ex)
                {
                    ErrorLogger.WriteToDefaultLog(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.OnStop().  Exception Details: {0}", ex.Message), EventLogEntryType.Error);
                }
            }
        }
        /// <summary>
        /// Subscribed in ConnectToServer after heartbeats are turned on; a lost connection stops
        /// the whole service instead of reconnecting.
        /// </summary>
        private void ClientServerConnection_LostServerCommunication(object sender, EventArgs e)
        {
            lock (_lockObject)
            {
                try
                {
                    Console.WriteLine("ClientServerConnection: LostServerCommunication()");
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Enter:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.ClientServerConnection_LostServerCommunication()"));
                    OnStop();
                    Stop();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.ClientServerConnection_LostServerCommunication().  Exception Details: {0}", ex.Message));
                }
            }
        }
        /// <summary>
        /// Applies a trace level change raised by the ErrorLogger to the loaded component. It acts
        /// only when assemblyName equals the full name of the component type's assembly. It then
        /// sets the level of each static TraceSwitch field declared on that type whose DisplayName
        /// equals switchName. The int is cast to TraceLevel; for example, 3 becomes Info and 0
        /// becomes Off.
        /// </summary>
        private void TraceSwitchEventHandler(string assemblyName, string switchName, int level)
        {
            try
            {
                if (_driverInstance != null)
                {
                    Type type = _driverInstance.GetType();

                    if (type.Assembly.FullName == assemblyName)
                    {
                        FieldInfo[] fieldInfos = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField | BindingFlags.DeclaredOnly);

                        foreach (FieldInfo fieldInfo in fieldInfos)
                        {
                            if (fieldInfo.FieldType == typeof(TraceSwitch))
                            {
                                TraceSwitch traceSwitch = null;

                                try
                                {
                                    // A static field needs no target, hence the null instance. A
                                    // failure is rethrown to the outer handler, which traces it
                                    // and ends the scan of the remaining fields.
                                    traceSwitch = (TraceSwitch)type.InvokeMember(fieldInfo.Name, BindingFlags.GetField | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, null, null);
                                }
                                catch (Exception)
                                {
                                    throw;
                                }

                                if ((traceSwitch != null) && (traceSwitch.DisplayName == switchName))
                                {
                                    traceSwitch.Level = (TraceLevel)level;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.TraceSwitchEventHandler().  Exception Details: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Each tick is a no-op once _loaded is true. On a successful connect it enables
        /// heartbeats, subscribes to the lost-communication event, disposes the retry timer and
        /// starts the component. If ConnectToServer returns false, the next tick tries again.
        /// </summary>
        private void ConnectToServer(Object state)
        {
            lock (_lockObject)
            {
                try
                {
                    if ((_loaded == false) && (ClientServerConnection.Instance.ConnectToServer()))
                    {
                        ClientServerConnection.Instance.HeartBeat = true;
                        ClientServerConnection.LostServerCommunication += ClientServerConnection_LostServerCommunication;

                        if (_commTimer != null)
                        {
                            _commTimer.Dispose();
                            _commTimer = null;
                        }

                        StartProcess();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.WriteToDefaultLog(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.ConnectToServer().  Exception Details: {0}", ex.Message), EventLogEntryType.Error);
                }
            }
        }
        /// <summary>
        /// The search breaks at the first service with this name, whatever its state. If no service
        /// of that name exists at all, serviceFailed stays false and the service keeps running.
        /// </summary>
        private void CheckCrossFireServer(Object state)
        {
            lock (_lockObject)
            {
                try
                {
                    bool serviceFailed = false;

                    ServiceController[] services = ServiceController.GetServices();

                    foreach (ServiceController sc in services)
                    {
                        if (sc.ServiceName == "CrossFireServerComponentFramework")
                        {
                            if (sc.Status != ServiceControllerStatus.Running)
                            {
                                serviceFailed = true;
                                break;
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                    if (serviceFailed == true)
                    {
                        Console.WriteLine("CheckCrossFireServer() - CrossFire ServiceComponent Stop detected");

                        OnStop();
                        Stop();
                    }
                }
                catch (Exception ex)
                {
                    ErrorLogger.WriteToDefaultLog(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.CheckCrossFireServer().  Exception Details: {0}", ex.Message), EventLogEntryType.Error);
                }
            }
        }
        /// <summary>
        /// Reached only from ConnectToServer, already inside the lock. The logger is subscribed
        /// before the component is created, and the handler ignores changes while _driverInstance
        /// is null. A throw from Connect leaves _loaded false.
        /// </summary>
        private void StartProcess()
        {
            lock (_lockObject)
            {
                try
                {
                    _traceLogger = new ErrorLogger(true);
                    _traceLogger.TraceLevelUpdatedEvent += TraceSwitchEventHandler;

                    _driverInstance = new Watchdog.NextGenConnectedProgram.ServerComponent.Server.ServerComponent();
                    _driverInstance.Connect();
                    _loaded = true;
                }
                catch (Exception ex)
                {
                    ErrorLogger.WriteToDefaultLog(string.Format(CultureInfo.InvariantCulture, "Exception:  Watchdog.NextGenConnectedProgram.ServerComponent.Host.StartProcess().  Exception Details: {0}", ex.Message), EventLogEntryType.Error);
                    // The retry timer is gone by now, so a module that did not start stops the
                    // service, as a lost connection does.
                    OnStop();
                    Stop();
                }
            }
        }
        /// <summary>
        /// Shuts down the component and always removes the connection handler and disposes the
        /// shared connection. When restart is false, it also unsubscribes and disposes the logger
        /// and disposes both timers. Every caller in this class passes false.
        /// </summary>
        private void CleanUp(bool restart)
        {
            if (_driverInstance != null)
            {
                _driverInstance.Shutdown();
                _driverInstance = null;
            }

            if (!restart)
            {
                if (_traceLogger != null)
                {

                    _traceLogger.TraceLevelUpdatedEvent -= TraceSwitchEventHandler;
                    _traceLogger.Dispose();
                }

                if (_commTimer != null)
                {
                    _commTimer.Dispose();
                    _commTimer = null;
                }
                if (_checkServiceTimer != null)
                {
                    _checkServiceTimer.Dispose();
                    _checkServiceTimer = null;
                }
            }
            _loaded = false;
            
            ClientServerConnection.LostServerCommunication -= ClientServerConnection_LostServerCommunication;
            ClientServerConnection.Instance.Dispose();
        }

        private void InitializeComponent()
        {
            this.ServiceName = "Watchdog.NextGenConnectedProgram.ServerComponent.Host";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private System.ComponentModel.IContainer components = null;
    }
}
