using System;
using System.ServiceProcess;
using System.Diagnostics;
using System.Linq;

// Test avec la commande via URL http://host/app/?id_site=1&rec=1&action_name=Titre%20de%20la%20page&url=http://example.org/foo
// Reference InstallUtilhttps://stackoverflow.com/questions/5780101/recover-from-failed-windows-service-uninstall
namespace SvcSoMatomo
{
	/// <summary>
	/// Values are implicit, 0 to 9, so inserting a member shifts every later value.
	/// </summary>
	public enum MatomoError
	{
		EnumUnknown = 0,
		SendAllJSON,
		ReadingJSON,
		DeserialisingJSON,
		DecryptJSON,
		DeletingJSON,
		HTTPResponse,
		HandlingJSON,
		PathNotExist,
		UnauthorizedAccessException
	}
	/// <summary>
	/// Values are implicit from 0; inserting a member shifts every later value.
	/// </summary>
	public enum MatomoMessage
	{
		Start = 0,
		Stop,
		Pause,
		Continue,
		Shutdown,
		IsZippedJSONOn,
		IsZippedJSONOff,
		IsEncryptedJSONOn,
		IsEncryptedJSONOff,
		IsTraceInfoOn,
		IsTraceInfoOff,
		IsTraceErrorOn,
		IsTraceErrorOff
	}
    /// <summary>
    /// Custom control codes must lie in 128 to 255. This block runs from 133 (SendJSON) to 143
    /// (SetIsTraceErrorOff). Members are numbered implicitly, so inserting one renumbers the codes
    /// used with "sc control".
    /// </summary>
    public enum CustomCommands
    {
        SendJSON = 133,
        DumpINI,
        LoadINI,
        SetIsZippedJSONOn,
        SetIsZippedJSONOff,
        SetIsEncryptedJSONOn,
        SetIsEncryptedJSONOff,
        SetIsTraceInfoOn,
        SetIsTraceInfoOff,
        SetIsTraceErrorOn,
        SetIsTraceErrorOff
    }

    // Run installation utility
    // InstallUtil.exe c:\data\applications\SoMatomo\SvcSoMatomo.exe
    // Test avec la commande via URL http://host/app/?id_site=1&rec=1&action_name=Titre%20de%20la%20page&url=http://example.org/foo
    // Reference InstallUtilhttps://stackoverflow.com/questions/5780101/recover-from-failed-windows-service-uninstall
    public class SvcSoMatomo : ServiceBase
    {
        // <!-- How to upgrade the service SoMatomo - updated 10/26/2018
        // Stop the service
        // Deinstall the service
        // Execute the command InstallUtil on the executable in the solution
        // Start the service
        // - - - - - - - - - 
        // To uninstall the service :
        // InstallUtil /u - In the directory where your service is installed, run the following command.
        //
        // To install the service :
        // sc create svcSomatomo binpath= "<path to your executable>" start= auto
        // Start the service running - The easiest and most obvious way of doing this is to just reboot.But if you're trying something in the Services Control Manager console(services.msc),
        // select your service, right-click, and then choose Start


        //sc description svcSomatomo "Service to send data to the analystics program MATOMO see https://matomo.org/"


        //`to update the service : Remove it and reinstall

        // - - - - - - - - - 
        // Not mandatory : To update the service, remove it from services and reinstall it. https://stackoverflow.com/questions/5533723/how-to-update-an-already-installed-windows-service#30843829

        // - - - - - - - - - 
        // MicroSoft documentation on how to create a service Microsoft installer https://docs.microsoft.com/en-us/dotnet/framework/windows-services/walkthrough-creating-a-windows-service-application-in-the-component-designer
        // how to create a service in C# https://www.codeproject.com/Articles/2264/How-to-install-and-create-windows-services-with-VC
        // How to create a worker thread in a service https://stackoverflow.com/questions/12378394/windows-service-which-can-not-stop
        // How to create a worker thread in a service https://stackoverflow.com/questions/38466800/create-service-in-vs2015-that-uses-the-serviceprocess-namaspace
        // How to debug a service https://stackoverflow.com/questions/625863/how-to-debug-a-windows-service
        // How to manage exceptions in service https://stackoverflow.com/questions/2298258/how-do-i-debug-a-windows-service-in-c
        // How to implement a service from scratch : https://www.codeproject.com/Articles/8899/Simple-Windows-Service-Tutorial-using-C


        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor of the service
        /// </summary>
        public SvcSoMatomo()
        {
            // InitializeComponent sets the service name and which controls the service manager may
            // send: pause/continue, shutdown and power events.
            this.InitializeComponent();
        }

        /// <summary>
        /// Start the service and parameters
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Start matomo service with default parameters
            QuabeTec.Start();
        }

        /// <summary>
        /// Stop the service
        /// </summary>
        protected override void OnStop()
        {

            // Stop the service and dump send statistics in the ini file
            QuabeTec.Stop();
        }

        /// <summary>
        /// Pause the service
        /// </summary>
        protected override void OnPause()
        {
            // Delivered only because CanPauseAndContinue is true.
            QuabeTec.Pause();
        }

        /// <summary>
        /// Restart the service
        /// </summary>
        protected override void OnContinue()
        {
            QuabeTec.Continue();
        }

        /// <summary>
        /// Custom shutdown event
        /// </summary>
        protected override void OnShutdown()
        {
            // Called at system shutdown because CanShutdown is set; OnStop is not called in that
            // case.
            QuabeTec.Shutdown();
        }

        /// <summary>
        /// Custom event with the number send in parameters via a direct call to the service
        /// Ex : sc control SvcSoMatomo 133
        /// </summary>
        protected override void OnCustomCommand(int command)
        {
            // Any unknown code falls through without action.
            switch (command)
            {
                case (int)CustomCommands.SendJSON:
                    {
                        QuabeTec.SendJSON();
                    }
                    break;

                case (int)CustomCommands.DumpINI:
                    {
                        QuabeTec.DumpINI();
                    }
                    break;
                case (int)CustomCommands.LoadINI:
                    {
                        QuabeTec.LoadINI();
                    }
                    break;

                // Switch how the queued files are read
                case (int)CustomCommands.SetIsZippedJSONOn:
                    {
                        QuabeTec.SetIsZippedJSONOn();
                    }
                    break;
                case (int)CustomCommands.SetIsZippedJSONOff:
                    {
                        QuabeTec.SetIsZippedJSONOff();
                    }
                    break;
                case (int)CustomCommands.SetIsEncryptedJSONOn:
                    {
                        QuabeTec.SetIsEncryptedJSONOn();
                    }
                    break;
                case (int)CustomCommands.SetIsEncryptedJSONOff:
                    {
                        QuabeTec.SetIsEncryptedJSONOff();
                    }
                    break;

                // Switch debug mode
                case (int)CustomCommands.SetIsTraceInfoOn:
                    {
                        QuabeTec.SetIsTraceInfoOn();
                    }
                    break;
                case (int)CustomCommands.SetIsTraceInfoOff:
                    {
                        QuabeTec.SetIsTraceInfoOff();
                    }
                    break;
                case (int)CustomCommands.SetIsTraceErrorOn:
                    {
                        QuabeTec.SetIsTraceErrorOn();
                    }
                    break;
                case (int)CustomCommands.SetIsTraceErrorOff:
                    {
                        QuabeTec.SetIsTraceErrorOff();
                    }
                    break;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // SvcSoMatomo
            // 

            CanHandlePowerEvent = true;
            CanPauseAndContinue = true;
            CanShutdown = true;
            ServiceName = "SvcSoMatomo";
        }

        #endregion
    }
}
