using System.ServiceProcess;
using IXVIRO;
using Roundabout;
using Pridelio.Licensing;
using Logger;
using EvbeVel;
using Update;
using IXVIRO.Events;
using IXVIRO.Enums;
using System;
using System.ComponentModel;
using System.Management;

namespace StudyServer
{
    public class StudyService : ServiceBase
    {
        StateManager ixviro;
        ConnectivityServer cserver;
        ServerExtension server;
        UpdateServer updateServer;
        ManagementEventWatcher m_DeviceRemovalEventWatcher;
        LoggerServer loggerServer;
        private IContainer components;

        public StudyService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts the server.
        /// </summary>
        private void StartServer()
        {
            loggerServer = new LoggerServer(); // write this machine's logs into the daily files
            loggerServer.Start();

            LoggerClient.Log.LogInformation("StudyServer", "Starting Study Server functions");

            SYNEVELUtilityInfoBag topology = new SYNEVELUtilityInfoBag();
            SYNEVELUtilityInfo thisPC = new SYNEVELUtilityInfo((int) Utility.Study);
            topology.CMMAdd(thisPC);

            cserver = new ConnectivityServer(); // create the connectivity server
            server = new ServerExtension(cserver.GetExtensionInterface("License")); // start the licensing extension
            updateServer = new UpdateServer(cserver.GetExtensionInterface("Update")); // start the update extension
            cserver.Start(); // start the connectivity server

            // start state machine
            if (ixviro == null)
            {
                ixviro = new StateManager();
                ixviro.Initialize(topology, false); // initialize the ixviro
                ixviro.Interface.Events.eventDisconnected += new IXVIRO.Events.IXVIRODisconnected(Interface_eventDisconnected); // add an event to triggers when IXVIRO goes DISCONNECTED
                Interface_eventDisconnected(); // fire offline event as well
            }

            LoggerClient.Log.LogInformation("StudyServer", "Study Server functions started");
        }

        /// <summary>
        /// Stops the server.
        /// </summary>
        private void StopServer()
        {
            LoggerClient.Log.LogInformation("StudyServer", "Stopping Study Server functions");

            // stop the state machine
            if (ixviro != null)
            {
                try
                {
                    if (ixviro.Interface != null)
                        ixviro.Interface.Shutdown();
                }
                catch (Exception) {}
                ixviro = null;
            }

            // stop the license extension
            if (server != null)
            {
                server.Dispose();
                server = null;
            }

            // stop the update extension
            if (updateServer != null)
            {
                updateServer.Dispose();
                updateServer = null;
            }

            // stop the connectivity server
            if (cserver != null)
            {
                try
                {
                    cserver.Stop();
                }
                catch (Exception) {}
                cserver = null;
            }

            LoggerClient.Log.LogInformation("StudyServer", "Study Server functions stopped");

            // stop the log server
            if (loggerServer != null)
            {
                loggerServer.Dispose();
                loggerServer = null;
            }
        }

        protected override void OnStart(string[] args)
        {
            // On start function
            StartServer();
        }

        protected override void OnStop()
        {
            // On stop function
            StopServer();
        }

        /// <summary>
        /// Connects to the IXVIRO interface when IXVIRO is disconnected.
        /// </summary>
        private void Interface_eventDisconnected()
        {
            ixviro.Interface.Connect(UserType.Administrator, "localhost", true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ServiceName = "Service1";
        }
    }
}
