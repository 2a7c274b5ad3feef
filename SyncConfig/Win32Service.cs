/*
 * Wraps WMI Win32_Service objects, mainly for the service named "pjm2mse". Win32Service reads an
 * instance's properties and invokes its ChangeStartMode and Change methods, each returning a
 * numeric WMI code. The static ServiceController finds an instance by name through GetService,
 * turns non-zero codes into ManagementException messages using errorMessages, and can register the
 * service with the class-level Create method. SetServiceStartMode and SetServiceAccount fetch a
 * fresh Win32Service on every call, so each change applies to the service as it currently stands.
 */
using System;
using System.Management;

namespace SyncConfig
{
    /// <summary>
    /// Представляет сервис Windows
    /// </summary>
    class Win32Service
    {
        private ManagementObject _service;
        /// <summary>
        /// Keeps the given ManagementObject as is; each property below reads from it on demand.
        /// </summary>
        public Win32Service(ManagementObject service)
        {
            _service = service;
        }

        /// <summary>
        /// Возвращает полное имя exe-файла службы
        /// </summary>
        public string PathName
        {
            get
            {
                // The first property read makes the ManagementObject fetch the instance from WMI,
                // so a missing service surfaces here as a ManagementException; the cast gives null
                // when WMI holds no value.
                return (string)_service.GetPropertyValue("PathName");
            }
        }

        /// <summary>
        /// Возвращает имя службы
        /// </summary>
        public string Name
        {
            get
            {
                return (string)_service.GetPropertyValue("Name");
            }
        }

        /// <summary>
        /// Возвращает отображаемое имя службы
        /// </summary>
        public string DisplayName
        {
            get
            {
                return (string)_service.GetPropertyValue("DisplayName");
            }
        }

        /// <summary>
        /// Состояние: "Stopped", "Pending", "Running" и др.
        /// </summary>
        public string State
        {
            get
            {
                return (string)_service.GetPropertyValue("State");
            }
        }

        /// <summary>
        /// Метод запуска: "Automatic", "Manual", "Disabled"
        /// </summary>
        public string StartMode
        {
            get
            {
                // The window looks this text up among Auto, Manual and Disabled, while writes go
                // through ChangeStartMode using the Automatic spelling from
                // ServiceController.StartModes.
                return (string)_service.GetPropertyValue("StartMode");
            }
        }

        /// <summary>
        /// Имя аккаунта, от имени которого запускается служба
        /// </summary>
        public string StartName
        {
            get
            {
                return (string)_service.GetPropertyValue("StartName");
            }
        }

        /// <summary>
        /// Установка нового метода запуска
        /// </summary>
        public uint ChangeStartMode(string startMode)
        {
            // The parameter object comes from the WMI method signature, so only StartMode needs
            // filling before the call.
            ManagementBaseObject inParams = _service.GetMethodParameters("ChangeStartMode");
            inParams["StartMode"] = startMode;

            ManagementBaseObject outParams = _service.InvokeMethod("ChangeStartMode", inParams, null);
            // ReturnValue is the WMI status code, 0 on success; SetServiceStartMode turns non-zero
            // values into exceptions.
            return Convert.ToUInt32(outParams.Properties["ReturnValue"].Value);
        }

        /// <summary>
        /// Установка нового аккаунта, от имени которого запускается служба
        /// </summary>
        public uint ChangeServiceAccount(string startName, string startPassword)
        {
            ManagementBaseObject inParams = _service.GetMethodParameters("Change");
            inParams["StartName"] = startName; // User account
            // Only the account and password are filled in; the other Change parameters go out as
            // GetMethodParameters returned them.
            inParams["StartPassword"] = startPassword;

            ManagementBaseObject outParams = _service.InvokeMethod("Change", inParams, null);
            return Convert.ToUInt32(outParams.Properties["ReturnValue"].Value);
        }
    }

    /// <summary>
    /// Класс для работы со службами Windows
    /// </summary>
    class ServiceController
    {
        /// <summary>
        /// Таблица соответствия кодов ошибок и сообщений
        /// </summary>
        private static readonly string[] errorMessages = new string[] {
            "Success", // 0
			"Not Supported",
            "Access Denied",
            "Dependent Services Running",
            "Invalid Service Control",
            "Service Cannot Accept Control",
            "Service Not Active",
            "Service Request Timeout",
            "Unknown Failure",
            "Path Not Found",
            "Service Already Running",
            "Service Database Locked",
            "Service Dependency Deleted",
            "Service Dependency Failure",
            "Service Disabled",
            "Service Logon Failure",
            "Service Marked For Deletion",
            "Service No Thread",
            "Status Circular Dependency",
            "Status Duplicate Name",
            "Status Invalid Name",
            "Status Invalid Parameter",
            "Status Invalid Service Account",
            "Status Service Exists",
            "Service Already Paused" // 24
		};

        /// <summary>
        /// Indexed by the window's combo position: 0, 1 or 2 selects Automatic, Manual or Disabled.
        /// </summary>
        private static readonly string[] StartModes = new string[] { "Automatic", "Manual", "Disabled" };

        public enum StartMode { Boot = 0, System = 1, Auto = 2, Manual = 3, Disabled = 4 };

        public static bool IsInstalled(string serviceName)
        {
            try
            {
                // Only the read matters: it forces the WMI fetch, and the path value is discarded.
                string path = GetService(serviceName).PathName;
                return true;
            }
            catch(ManagementException e)
            {
                // Not found means not installed; any other WMI error reaches the caller.
                if(e.ErrorCode == ManagementStatus.NotFound)
                    return false;
                else
                    throw;
            }
        }

        public static void SetServiceAccount(string userName, string password)
        {
            // A null user name selects the built-in LocalSystem account, sent with an empty
            // password.
            if(userName == null)
            {
                userName = "LocalSystem";
                password = string.Empty;
            }

            uint outValue = ServiceController.GetService("pjm2mse").ChangeServiceAccount(userName, password);
            if(outValue != 0)
            {
                // Codes 0 to 24 index errorMessages directly: a return of 2 throws "Access Denied
                // (2)", while 30 throws "Unknown error (30)".
                if(outValue < errorMessages.Length)
                    throw new ManagementException(errorMessages[outValue] + " (" + outValue + ")");
                else
                    throw new ManagementException("Unknown error (" + outValue + ")");
            }
        }

        public static void SetServiceStartMode(int startMode)
        {
            // startMode indexes StartModes; −1, which the window passes when no combo item is
            // selected, throws IndexOutOfRangeException after this lookup, before WMI is asked to
            // change anything.
            Win32Service service = GetService("pjm2mse");
            // A non-zero code throws as in SetServiceAccount, so Apply keeps the unsaved flag.
            uint outValue = service.ChangeStartMode(ServiceController.StartModes[startMode]);
            // Same message format as SetServiceAccount in one expression: a return of 14 gives
            // "Service Disabled (14)", and 15 gives "Service Logon Failure (15)".
            if(outValue != 0)
                throw new ManagementException((outValue < errorMessages.Length ? errorMessages[outValue] : "Unknown error") + " (" + outValue + ")");
        }

        public static Win32Service CreateService(string path)
        {
            // Registers the service under the fixed name pjm2mse and a fixed display name, with
            // automatic start.
            uint outValue = Create("ProjectMate Exchange Sync Service", "pjm2mse", path, "Automatic");
            // On success the new service is read back through GetService; a non-zero code throws a
            // ManagementException that carries neither the code nor a message.
            if(outValue == 0)
                return GetService("pjm2mse");
            else
                throw new ManagementException();
        }

        private static uint Create(string displayName, string name, string pathName, string startMode)
        {
            ManagementPath path = new ManagementPath("Win32_Service");
            // Create is a static WMI method, so it is invoked on the Win32_Service class rather
            // than on an instance; the null scope uses the default namespace.
            ManagementClass managementClass = new ManagementClass(null, path, null);

            ManagementBaseObject parameters = managementClass.GetMethodParameters("Create");

            parameters["DesktopInteract"] = false;
            parameters["DisplayName"] = displayName;
            // Cast to byte because the WMI Create method declares these parameters as 8-bit
            // values.
            parameters["ErrorControl"] = (byte)1;
            parameters["LoadOrderGroup"] = null;
            parameters["LoadOrderGroupDependencies"] = null;
            parameters["Name"] = name; // имя службы
            parameters["PathName"] = pathName; // путь к исполнимому файлу
            parameters["ServiceDependencies"] = null;
            parameters["ServiceType"] = (byte)16; // Win32OwnProcess
            parameters["StartMode"] = startMode; // "Automatic", "Manual", "Disabled"
            parameters["StartName"] = null; // "LocalSystem" when Null
            parameters["StartPassword"] = null;

            ManagementBaseObject outParams = managementClass.InvokeMethod("Create", parameters, null);
            return Convert.ToUInt32(outParams.Properties["ReturnValue"].Value);
        }

        /// <summary>
        /// Получение объекта для управления службой
        /// </summary>
        /// <param name="serviceName">Имя службы</param>
        /// <returns>Возвращает null, если служба не установлена</returns>
        public static Win32Service GetService(string serviceName)
        {
            try
            {
                // Building the ManagementObject does not contact WMI, so a missing service usually
                // shows up at the first property read, which IsInstalled relies on, rather than as
                // the null return below.
                ManagementPath path = new ManagementPath(string.Format("Win32_Service.Name='{0}'", serviceName));
                ManagementScope scope = new ManagementScope(@"\root\cimv2");
                ObjectGetOptions options = new ObjectGetOptions();
                return new Win32Service(new ManagementObject(scope, path, options));
            }
            catch(ManagementException e)
            {
                if(e.ErrorCode == ManagementStatus.NotFound)
                    return null;
                else
                    throw;
            }
        }
    }
}
