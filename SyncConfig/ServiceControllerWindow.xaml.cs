/*
 * Lets the user view and change the Windows service "pjm2mse" in a dialog. On load it reads the
 * service's names, path, start mode, state and logon account through
 * SyncConfig.ServiceController's WMI wrapper. A System.ServiceProcess.ServiceController kept in
 * _service drives start, stop and restart, and the CanExecute handlers refresh its status to
 * enable those buttons. Every edit handler raises _applyCanExecute; Apply writes the selected tab
 * back through WMI and clears it, and OK runs Apply first, closing only when nothing is left
 * unsaved. _service lives from Loaded until the Closed handler disposes it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace SyncConfig
{
    /// <summary>
    /// Окно для управления службой Windows
    /// </summary>
    public partial class ServiceControllerWindow : Window
    {
        /// <summary>
        /// Заглушка пароля для режима редактирования
        /// </summary>
        private const string _fakePassword = "~~~~~~~~~~~~~~~~~~~~~~~~~~~~";

        /// <summary>
        /// Ссылка на службу Windows
        /// </summary>
        private System.ServiceProcess.ServiceController _service;

        /// <summary>
        /// Признак наличия несохранённых изменений
        /// </summary>
        private bool _applyCanExecute;

        /// <summary>
        /// Ссылка на родительское окно
        /// </summary>
        private MainWindow _parentWindow;

        /// <summary>
        /// Инициализация окна для управления службой Windows
        /// </summary>
        public ServiceControllerWindow(MainWindow parentWindow)
        {
            InitializeComponent();

            _parentWindow = parentWindow;

            // Reading the service waits for Loaded, so ActualWidth and ActualHeight are already
            // measured when the window is centred.
            Loaded += ServiceControllerWindow_Loaded;
            // The null-conditional covers a window closed before Loaded assigned _service,
            // including the Close call in Loaded's own catch.
            Closed += (sender, e) => _service?.Dispose();
        }

        /// <summary>
        /// Обработчик загрузки окна
        /// </summary>
        private void ServiceControllerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Centres over Application.Current.MainWindow, not the passed parent: an owner at
                // Left 100 and Width 800 with this window 400 wide gives Left = 100 + (800 − 400)
                // / 2 = 300.
                Window owner = System.Windows.Application.Current.MainWindow;
                this.Left = owner.Left + (owner.Width - this.ActualWidth) / 2d;
                this.Top = owner.Top + (owner.Height - this.ActualHeight) / 2d;

                // Two handles to one service: this one serves the start, stop and restart commands
                // and status polling, while the WMI wrapper below supplies the descriptive fields
                // and logon account.
                _service = new System.ServiceProcess.ServiceController("pjm2mse");
                // If GetService yields null, the property reads below throw, and the catch shows
                // the error and closes the window.
                Win32Service win32Service = SyncConfig.ServiceController.GetService("pjm2mse");

                textServiceName.Text = win32Service.Name;
                textServiceFullName.Text = win32Service.DisplayName;
                textExecutablePath.Text = win32Service.PathName;

                // The position in startModes becomes the combo index (Auto 0, Manual 1, Disabled
                // 2), which Apply later sends back as an index into ServiceController.StartModes;
                // a mode not in the list gives −1 and leaves nothing selected.
                comboStartupType.SelectedIndex = Array.IndexOf(startModes, win32Service.StartMode);

                labelStatus.Content = win32Service.State;

                // Case is ignored, so LocalSystem in any casing selects the system-account radio
                // button.
                if(string.Compare(win32Service.StartName, "LocalSystem", StringComparison.OrdinalIgnoreCase) == 0)
                { // Системный аккаунт
                    radioLocalSystemAccount.IsChecked = true;
                    radioThisAccount.IsChecked = false;
                }
                else
                { // Обычный аккаунт с паролем
                    radioLocalSystemAccount.IsChecked = false;
                    radioThisAccount.IsChecked = true;
                    textUser.Text = win32Service.StartName;
                    // The real password cannot be read back, so both boxes get the placeholder;
                    // Apply rejects it, so saving this account means typing the password again.
                    textPassword.Password = _fakePassword;
                    textConfirmation.Password = _fakePassword;
                }

                UpdateControlState();

                // Must come last: setting the combo, text and passwords above fires the change
                // handlers, and UpdateControlState also raises the flag, so without this reset a
                // freshly loaded window would show Apply as enabled.
                _applyCanExecute = false;
            }
            catch(Exception ex)
            {
                App.ShowError(ex);
                // A window that could not read the service is closed at once rather than shown
                // with empty fields.
                Close();
            }
        }

        /// <summary>
        /// Запуск службы
        /// </summary>
        private void StartCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(_service != null)
            {
                // Refresh re-reads the status each time WPF re-queries the command, so the buttons
                // follow changes made outside this window.
                _service.Refresh();
                e.CanExecute = _service.Status == System.ServiceProcess.ServiceControllerStatus.Stopped;
				// Only this handler updates the status label, so the label follows the service
				// whenever the Start command is re-queried.
				labelStatus.Content = _service.Status.ToString();
			}
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Запуск службы
        /// </summary>
        private void StartExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Start returns without waiting for Running; the buttons catch up on the next
                // command re-query.
                _service.Start();
            }
            catch(Exception ex)
            {
                App.ShowError(ex);
            }
        }

        /// <summary>
        /// Перезапуск службы
        /// </summary>
        private void RestartCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(_service != null)
            {
                _service.Refresh();
                e.CanExecute = _service.Status == System.ServiceProcess.ServiceControllerStatus.Running;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Перезапуск службы
        /// </summary>
        private void RestartExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _service.Stop();
                // WaitForStatus throws a timeout exception if the service is not Stopped within 30
                // seconds; Start is then skipped and the error is shown.
                _service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                _service.Start();
            }
            catch(Exception ex)
            {
                App.ShowError(ex);
            }
        }

        /// <summary>
        /// Остановка службы
        /// </summary>
        private void StopCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if(_service != null)
            {
                _service.Refresh();
                e.CanExecute = _service.Status == System.ServiceProcess.ServiceControllerStatus.Running;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Остановка службы
        /// </summary>
        private void StopExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _service.Stop();
            }
            catch(Exception ex)
            {
                App.ShowError(ex);
            }
        }

        private void OKCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OKExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Going through the Apply command lets its CanExecute, the unsaved flag, decide
                // whether anything is written.
                if(buttonApply.Command.CanExecute(null))
                    buttonApply.Command.Execute(null);

                // ApplyExecuted catches its own errors and leaves the flag set on failure, so a
                // failed save is treated here as unsaved data.
                if(_applyCanExecute)
                    DialogResult = null; // когда есть несохранённые данные, то диалоговое окно не закрывается
                else
                    DialogResult = true;
            }
            catch(Exception ex)
            {
                DialogResult = null;
                App.ShowError(ex);
            }
        }

        private void CancelCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Closes with the same true result as a successful OK; pending edits are not
                // written.
                DialogResult = true;
            }
            catch(Exception ex)
            {
                DialogResult = null;
                App.ShowError(ex);
            }
        }

        private void ApplyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Apply stays enabled exactly while an edit has not yet been written.
            e.CanExecute = _applyCanExecute;
        }

        private void ApplyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Only the selected tab's settings are written, and the flag below is cleared
                // whichever tab that is.
                if(tabControl.SelectedIndex == 0) // Вкладка 'Общие' - тип запуска службы
                {
                    SyncConfig.ServiceController.SetServiceStartMode(comboStartupType.SelectedIndex);
                }
                else if(tabControl.SelectedIndex == 1) // Вкладка 'Вход в систему'
                {
                    if(radioLocalSystemAccount.IsChecked == true) // Установка системного аккаунта
                    {
                        // A null user name makes SetServiceAccount switch to LocalSystem with an
                        // empty password.
                        SyncConfig.ServiceController.SetServiceAccount(null, null);
                    }
                    else if(radioThisAccount.IsChecked == true)
                    {
                        // Each failed check throws an ApplicationException that the catch below
                        // shows, leaving _applyCanExecute true so OK keeps the window open.
                        if(string.IsNullOrWhiteSpace(textUser.Text))
                            throw new ApplicationException("Необходимо указать имя пользователя");

                        // Still holding the placeholder means the password was not retyped after
                        // load, so there is no real password to send.
                        if(textPassword.Password == _fakePassword)
                            throw new ApplicationException("Необходимо ввести пароль и подтверждение");

                        if(string.IsNullOrWhiteSpace(textPassword.Password) || string.IsNullOrWhiteSpace(textConfirmation.Password))
                            throw new ApplicationException("Необходимо ввести пароль и подтверждение");

                        if(textPassword.Password != textConfirmation.Password)
                            throw new ApplicationException("Пароль и подтверждение не совпадают");

                        SyncConfig.ServiceController.SetServiceAccount(textUser.Text, textPassword.Password);
                    }
                }

                // Reached only when the write did not throw.
                _applyCanExecute = false;
            }
            catch(Exception ex)
            {
                App.ShowError(ex);
            }
        }

        private void OnChecked(object sender, RoutedEventArgs e)
        {
            UpdateControlState();
        }

        /// <summary>
        /// Метод обновляет доступность элементов WPF
        /// </summary>
        private void UpdateControlState()
        {
            // The named control can still be null if a Checked event arrives while
            // InitializeComponent is building the tree, before the field is connected.
            if(radioThisAccount != null)
            {
                bool state = radioThisAccount.IsChecked == true;
                textUser.IsEnabled = state;
                textPassword.IsEnabled = state;
                textConfirmation.IsEnabled = state;
                // Any radio change counts as an unsaved edit, which is why Loaded resets the flag
                // after calling this.
                _applyCanExecute = true;
            }
        }

        private void OnTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            _applyCanExecute = true;
        }

        private void comboStartupType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _applyCanExecute = true;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            _applyCanExecute = true;
        }

        /// <summary>
        /// Positions must line up with ServiceController.StartModes, because an index read here is
        /// written back through that array: Auto at 0 goes out as Automatic.
        /// </summary>
        private static readonly string[] startModes = new string[]{ "Auto", "Manual", "Disabled" };
    }
}
