/*
 * Wraps the Windows service control manager to install, remove, query and control services.
 * Creation and deletion call advapi32 through P/Invoke: a manager handle is opened, a service is
 * created or opened from it, and every non-zero handle is closed in a finally block. Status
 * checks, start, stop, custom commands and waits go through ServiceController, and the account
 * name and executable path are read from the service's key under
 * HKEY_LOCAL_MACHINE\System\CurrentControlSet\Services. Most methods catch exceptions and report
 * failure as false, an empty string or status -1, so callers must test return values.
 */
using System;
using System.ServiceProcess;
using Microsoft.Win32;

public class ServiceInstallerApi
{
    #region PInvoke
    /// <summary>
    /// A null machine name and a null database select the local machine's default service database,
    /// and a zero handle means failure.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "OpenSCManager")]
    public static extern IntPtr OpenSCManager(string lpMachineName, string lpSCDB, int scParameter);

    /// <summary>
    /// Returns a zero handle on failure, and a non-zero handle must be released with
    /// CloseServiceHandle.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("Advapi32.dll", EntryPoint = "CreateService")]
    public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName, string lpDisplayName,
                int dwDesiredAccess, int dwServiceType, int dwStartType, int dwErrorControl, string lpPathName,
                string lpLoadOrderGroup, int lpdwTagId, string lpDependencies, string lpServiceStartName, string lpPassword);
                
    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
    public static extern void CloseServiceHandle(IntPtr SCHANDLE);
    
    /// <summary>
    /// Differs by parameter list from the managed StartService(string) further down, which is the
    /// overload Program calls.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "StartService")]
    public static extern int StartService(IntPtr SVHANDLE, int dwNumServiceArgs, string lpServiceArgVectors);
    
    /// <summary>
    /// The third argument is used as the requested access mask, and UnInstallService passes DELETE.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "OpenService", SetLastError = true)]
    public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);
   
    /// <summary>
    /// Returns zero on failure, which UnInstallService turns into false.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("advapi32.dll", EntryPoint = "DeleteService")]
    public static extern int DeleteService(IntPtr SVHANDLE);
    
    [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetLastError")]
    public static extern int GetLastError();
    #endregion

    public static bool InstallService(string svcPath, string svcName, string svcDispName, 
                                      string svcUserName, string svcUserPassword, string svcDescription = null)
    {
        #region Constants declaration.
        int SC_MANAGER_CREATE_SERVICE = 0x0002;
        int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        int SERVICE_ERROR_NORMAL = 0x00000001;

        int STANDARD_RIGHTS_REQUIRED = 0xF0000;
        int SERVICE_QUERY_CONFIG = 0x0001;
        int SERVICE_CHANGE_CONFIG = 0x0002;
        int SERVICE_QUERY_STATUS = 0x0004;
        int SERVICE_ENUMERATE_DEPENDENTS = 0x0008;
        int SERVICE_START = 0x0010;
        int SERVICE_STOP = 0x0020;
        int SERVICE_PAUSE_CONTINUE = 0x0040;
        int SERVICE_INTERROGATE = 0x0080;
        int SERVICE_USER_DEFINED_CONTROL = 0x0100;

        // The rights combine to 0xF0000 | 0x1FF = 0xF01FF, which is full access to the new
        // service.
        int SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | 
                                    SERVICE_QUERY_CONFIG | 
                                    SERVICE_CHANGE_CONFIG |
                                    SERVICE_QUERY_STATUS |
                                    SERVICE_ENUMERATE_DEPENDENTS |
                                    SERVICE_START |
                                    SERVICE_STOP |
                                    SERVICE_PAUSE_CONTINUE |
                                    SERVICE_INTERROGATE |
                                    SERVICE_USER_DEFINED_CONTROL);
            
        // Auto-start makes the service manager launch the service at system boot.
        int SERVICE_AUTO_START = 0x00000002;
        #endregion

        IntPtr schSCManager = IntPtr.Zero;
        IntPtr schService = IntPtr.Zero;

        try
        {
            // Only the create-service right is requested on the local manager, which is all that
            // CreateService needs.
            schSCManager = OpenSCManager(null, null,SC_MANAGER_CREATE_SERVICE);

            // Only null versus non-null is tested here.
            if (schSCManager != IntPtr.Zero)
            {
                // The service runs in its own process and starts automatically; load order group
                // and dependencies are null, and the user name and password pass straight through.
                schService = CreateService(schSCManager, svcName, svcDispName, SERVICE_ALL_ACCESS,
                                           SERVICE_WIN32_OWN_PROCESS, 
                                           SERVICE_AUTO_START,
                                           SERVICE_ERROR_NORMAL, svcPath, null, 0, null, svcUserName, svcUserPassword);
                                           
                if (schService == IntPtr.Zero)
                    return false;
                else
                {
                    // CreateService here takes no description, so it is written as the Description
                    // value in the service's registry key, which is opened writable.
                    if (svcDescription != null)
                    {
                        RegistryKey oKey = Registry.LocalMachine.OpenSubKey(@"System\CurrentControlSet\Services\" + svcName, true);
                        oKey.SetValue("Description", svcDescription);
                        oKey.Close();
                    }
                    return true;                     
                }
            }
            else
                return false;                                                                             
            
        }
        finally
        {
            // Runs on every return path, so handles opened before a false return are still
            // released.
            if (schSCManager != IntPtr.Zero)
                CloseServiceHandle(schSCManager);
                
            if (schService != IntPtr.Zero)
                    CloseServiceHandle(schService);               
        }
    }
    
    
    public static bool UnInstallService(string svcName)
    {
        int GENERIC_WRITE = 0x40000000;
        IntPtr sch_SCManager = IntPtr.Zero;
        IntPtr sch_Service = IntPtr.Zero;
        try
        {
            sch_SCManager = OpenSCManager(null, null, GENERIC_WRITE);
            if (sch_SCManager != IntPtr.Zero)
            {
                // DELETE is the only access right requested on the service, and it is enough for
                // DeleteService.
                int DELETE = 0x10000;
                sch_Service = OpenService(sch_SCManager, svcName, DELETE);
                if (sch_Service != IntPtr.Zero)
                {
                    int retVal = DeleteService(sch_Service);
                    if (retVal == 0)
                        return false;
                    else
                        return true;
                }
                else
                    return false;
            }
            else
                return false;
            
        }
        catch (Exception)
        {
         // Any exception becomes false instead of reaching the caller.
         return false;
        }
        finally
        {
            // The service handle is closed before the manager handle it was opened from.
            if (sch_Service != IntPtr.Zero)
                CloseServiceHandle(sch_Service);
            if (sch_SCManager != IntPtr.Zero)
                CloseServiceHandle(sch_SCManager);
        }
       
    }
    
    public static bool IsServiceInstalled(string svcName)
    {
        try
        {
            // Reading Status queries the service manager and throws for an unknown name; any
            // exception is reported as not installed.
            using (ServiceController oServiceController = new ServiceController(svcName))
            {
                ServiceControllerStatus status = oServiceController.Status;
                return true;
            }
        }
        catch
        {
            return false;
        }
    }

    public static ServiceControllerStatus ServiceStatus(string svcName)
    {
        try
        {
            using (ServiceController ctrl = new ServiceController(svcName))
            {
                return ctrl.Status;
            }
        }
        catch (Exception)
        {
            // -1 is not a defined ServiceControllerStatus member, so callers can compare against
            // it to detect a failed query.
            return (ServiceControllerStatus)(-1);
        }
    }

    public static bool IsServiceRunning(string svcName)
    {
        try
        {
            using (ServiceController oServiceController = new ServiceController(svcName))
            {
                ServiceControllerStatus status = oServiceController.Status;
                // Only Running counts, so pending states such as StartPending return false.
                return status == ServiceControllerStatus.Running;
            }
        }                                                  
        catch
        {
            return false;
        }
    }
    
    public static string GetServiceUsername(string svcName)
    {
        try
        {
            // ObjectName holds the account the service runs under; a missing key or value throws
            // and yields an empty string.
            string regKey = string.Format(@"System\CurrentControlSet\Services\{0}", svcName);
            using (RegistryKey oKey = Registry.LocalMachine.OpenSubKey(regKey, true))
                return oKey.GetValue("ObjectName").ToString();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }


    public static string GetServiceExecutable(string svcName)
    {
        try
        {
            // ImagePath holds the service's command line, and failures give an empty string as in
            // GetServiceUsername.
            string regKey = string.Format(@"System\CurrentControlSet\Services\{0}", svcName);
            using (RegistryKey oKey = Registry.LocalMachine.OpenSubKey(regKey, true))
                return oKey.GetValue("ImagePath").ToString();
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public static bool ServiceSendSignal(string svcName, int signal)
    {
        try
        {
            using (ServiceController oServiceController = new ServiceController(svcName))
            {
                // The signal is sent as a custom control code; any failure, such as a nonexistent
                // service or a rejected code, returns false.
                oServiceController.ExecuteCommand(signal);
            }
            return true;
        }
        catch (Exception)
        {
            return false;
        }    
    }
    
    public static bool StartService(string svcName)
    {
        using (ServiceController oServiceController = new ServiceController(svcName))
        {
            try
            {
                // Returns once the request is accepted, without waiting for Running, so pair it
                // with WaitForStatus. Starting a service that is already running throws and gives
                // false.
                oServiceController.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }    
    }

    public static bool StopService(string svcName)
    {
        using (ServiceController oServiceController = new ServiceController(svcName))
        {
            try
            {
                // Like StartService, this only issues the request, and the service may still be
                // StopPending when it returns true.
                oServiceController.Stop();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
    
    public static bool WaitForStatus(string svcName, ServiceControllerStatus stat)
    {
        using (ServiceController oServiceController = new ServiceController(svcName))
        {
            try
            {
                // Waits at most five seconds; a timeout throws and is reported as false.
                oServiceController.WaitForStatus(stat, new TimeSpan(0,0,5));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }        
    }
}
