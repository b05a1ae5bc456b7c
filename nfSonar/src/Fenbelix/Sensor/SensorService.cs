/*
 * Runs the sensor as a Windows service. OnStart reads the profile settings and loads and verifies
 * the license. It then starts CaptureDevicesManager.Initilize as a task, which reports the
 * CaptureDevices it builds through a callback that sets devcap. Stop, pause, continue and custom
 * command 129 all act on devcap, and stop also cancels the task's token. If the license fails to
 * load or verify, the failure is logged and ProcessTerminator exits the process after a random
 * delay under five seconds; startup continues in the meantime.
 */
using System;
using System.ServiceProcess;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Management;
using Microsoft.Win32;
using System.Threading.Tasks;
using System.Threading;
using QuataRo.Licensing;
using Fenbelix.Sensor.Properties;
using System.Security.Cryptography;


namespace Fenbelix.Sensor
{
    public class SensorService : ServiceBase
    {

        private Settings _settings;
        /// <summary>
        /// Stays null until the Initilize callback runs. OnStop checks for null, but pause,
        /// continue and reload call it directly.
        /// </summary>
        CaptureDevices devcap;
        ApplicationLicense LicenseSource;
        Task _task;
        CancellationTokenSource _cts;
        string profile = String.Empty;        

        /// <summary>
        /// Started only when loading or verifying the license fails.
        /// </summary>
        ProcessTerminator aa = new ProcessTerminator();

        public SensorService(string profile)
        {
            CanPauseAndContinue = true;
            CanStop = true;
            ServiceName = "fSonar";
            this.profile = profile;
        }

        private void ReadSettings()
        {
            _settings = Settings.ReadSettings(profile);
            // Passing "s" on the command line turns on the dropped-packet statistics output,
            // whatever the profile says.
            if (Array.Exists(Environment.GetCommandLineArgs(), item => item == "s"))
            {
                _settings.ShowDroppedPackets = true;
            }
        }


        

        

        protected override void OnStart(string[] args)
        {
            ReadSettings();

            // The RSA public key XML comes from an encoded resource and is decoded before it is
            // imported.
            LicenseSource = new ApplicationLicense(ApplicationLicense.DecodeString(Resources.alert));
            if (!LicenseSource.Load("fSonar", Registry.LocalMachine))
            {
                LogWriter.WriteEvent(ApplicationLicense.DecodeString("WshxI0h9j4FFAH82utfbvkUx+tVrL/h24BClWS6mtJw="), EventLogEntryType.Error);
                aa.start();
            }

            if (LicenseSource.Verify() != ApplicationLicense.enumVerifyResult.OK)
            {
                LogWriter.WriteEvent(ApplicationLicense.DecodeString("J96pNUVpsbg8iNM+ObTpJcqTx1pP4fPnUQ5BBHNKF3z3q2JpanDYAInh7THIvAxOK/4DLCUSXBHhcGJG/SQmQRgs64wk+HUQn5Wmg4P0wUBIpN67ao3q6eVuIPWqxPc7"), EventLogEntryType.Error);
                aa.start();
            }

            _cts = new CancellationTokenSource();
            // The current devcap, which is null on first start, is passed in along with a setter,
            // so the task can publish the devices it creates.
            _task = CaptureDevicesManager.Initilize(devcap, this._settings, _cts.Token, d => devcap = d);

            ExitCode = 0;
            base.OnStart(args);



        }

        protected override void OnStop()
        {
            if (devcap != null)
            {
                devcap.StopCapture();
            }

            _cts.Cancel();

            // A task still in the retry loop cannot be disposed; it ends once the token is
            // cancelled.
            if (_task != null && _task.IsCompleted)
            {
                _task.Dispose();
            }            

            ExitCode = 0;

            LogWriter.WriteEvent("fSonar stopped capture.", EventLogEntryType.Information);
            base.OnStop();

        }

        protected override void OnCustomCommand(int command)
        {

            //"reload" command
            if (command == 129)
            {
                try
                {
                    // Reload order: reread the settings under the stored profile, stop the old
                    // capture, build new devices, choose interfaces and start. A failure at any
                    // step is logged, and everything done up to that step stays in effect.
                    _settings = Settings.ReadSettings(_settings.Profile);
                    devcap.StopCapture();
                    devcap = new CaptureDevices(_settings);
                    devcap.ChooseInterfaces();
                    devcap.StartCapture();
                    LogWriter.WriteEvent("Settings refreshed.", EventLogEntryType.Information);
                }
                catch (Exception ex)
                {
                    LogWriter.WriteEvent(ex.Message, EventLogEntryType.Error);
                }
            }
            base.OnCustomCommand(command);
        }

        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            base.OnSessionChange(changeDescription);
        }

        protected override void OnContinue()
        {
            devcap.StartCapture();
            base.OnContinue();
        }

        protected override void OnPause()
        {
            devcap.StopCapture();
            base.OnPause();
        }

        internal Task StartDebug()
        {
            // Runs the same start path the service control manager uses, with no arguments, and
            // returns the capture task.
            OnStart(new string[] {});
            return _task;
        }

        private void InitializeComponent()
        {
            this.CanPauseAndContinue = true;
        }
    }
    class ProcessTerminator : IDisposable
    {

       

       
        private System.Timers.Timer xx;

        public void start()
        {
            Random r = new Random();
            // The delay is drawn from 0 to 4999 ms.
            xx = new System.Timers.Timer(r.Next(5000));
            xx.Elapsed += new System.Timers.ElapsedEventHandler(xx_Elapsed);
            xx.Start();
        }

        private void xx_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            // Ends the whole process with exit code 0, with no service stop sequence.
            Environment.Exit(0);

        }

        public void Dispose()
        {
            if (xx != null)
            {
                xx.Dispose();
            }
        }

    }



}
