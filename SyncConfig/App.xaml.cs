/*
 * Checks at startup that the process has administrator rights, then locates the synchronization
 * service. If the service is installed, its executable path is read with the surrounding quotes
 * removed; otherwise CheckService offers to install it from a chosen executable. Service and
 * ServicePath are the shared state set by OnStartup and CheckService. Static helpers show
 * messages, errors and yes/no questions in message boxes that share one caption.
 */
using System;
using System.Security.Principal;
using System.Windows;
using Garrotro.Adf.Common;
using Garrotro.ProjectMate.ExchangeSync.Configuration;
using Microsoft.Win32;

namespace SyncConfig
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App
    {
        /// <summary>
        /// Путь к файлу запуска службы синхронизации
        /// </summary>
        public string ServicePath { get; private set; }

        /// <summary>
        /// Служба синхронизации, <c>null</c> если служба не установлена
        /// </summary>
        internal Win32Service Service { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Without administrator rights the application shuts down and returns before
                // base.OnStartup runs, so startup goes no further.
                if (!IsAdmin)
                {
                    MessageBox.Show(
                        "Для работы приложения требуются права администратора. Перезапустите приложение с правами Администратора.",
                        "Конфигурирование синхронизации с Microsoft Exchange", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    Current.Shutdown();
                    return;
                }
                // When the service is missing, CheckService is called with no path, so the user is
                // asked whether to install it and may pick a file; its boolean result is ignored
                // here.
                if (ServiceController.IsInstalled("pjm2mse"))
                {
                    Service = ServiceController.GetService("pjm2mse");

                    // Only one leading and one trailing quote are removed: for example, a quoted
                    // C:\Svc\sync.exe becomes C:\Svc\sync.exe without the quotes.
                    var path = Service.PathName;
                    // Удаление кавычек вокруг имени файла
                    if (path.StartsWith("\""))
                        path = path.Substring(1);
                    if (path.EndsWith("\""))
                        path = path.Substring(0, path.Length - 1);
                    ServicePath = path;
                }
                else
                    CheckService();
            }
            catch (Exception exception)
            {
                // Any failure is only reported, and startup still reaches base.OnStartup with
                // Service possibly left null.
                ShowError(exception);
            }

            base.OnStartup(e);
        }

        /// <summary>
        /// Проверяет наличие установленной службы
        /// </summary>
        /// <param name="path">Путь к исполняемому файлу службы (можно указат <c>null</c> - будет задан вопрос)</param>
        /// <returns><c>true</c>, если служба готова к работе</returns>
        public bool CheckService(string path = null)
        {
            // проверяем службу

            if (Service == null && Question("Служба синхронизации не установлена. Установить службу?"))
            {
                // With no path given, an open-file dialog limited to .exe files supplies one;
                // cancelling it leaves the path empty, and nothing is created.
                if (string.IsNullOrWhiteSpace(path))
                {
                    var ofd = new OpenFileDialog { DefaultExt = ".exe", Filter = "Исполняемые файлы (*.exe)|*.exe" };
                    if (ofd.ShowDialog() == true)
                        path = ofd.FileName;
                }
                if (!string.IsNullOrWhiteSpace(path))
                {
                    Service = ServiceController.CreateService(path);
                    ServicePath = Service.PathName;
                }
            }

            // True when a service was already known or has just been created; false if the user
            // declined or gave no path.
            return Service != null;
        }

        public bool IsAdmin
        {
            get
            {
                // Evaluated anew on each read, from the identity of the current Windows user.
                var wid = WindowsIdentity.GetCurrent();
                var wp = new WindowsPrincipal(wid);
                // в результате сравнения возвращает значение True, если пользователь является администратором, в противном случае отображает значение False.
                return wp.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        public static void ShowMessage(string message)
        {
            MessageBox.Show(message, "ProjectMate Exchange Sync Settings", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        public static void ShowError(Exception ex)
        {
            MessageBox.Show(ex.Message, "ProjectMate Exchange Sync Settings", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public static bool Question(string question)
        {
            // Only the Yes button yields true; No, or closing the box, yields false.
            return Question(question, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public static MessageBoxResult Question(string question, MessageBoxButton buttons)
        {
            return MessageBox.Show(question, "ProjectMate Exchange Sync Settings", buttons, MessageBoxImage.Question);
        }

    }
}
