/*
 * Edits one sync job's settings in a dialog. Assigning Element copies its values into the
 * controls, and OK or Apply writes them back through UpdateData. Routed-command handlers test the
 * SQL Server and Exchange connections, clear sync data, and run the embedded .sql scripts that
 * update the database; each opens its own connection built from the current text boxes. Permission
 * checks are cached per connection string. A script update runs one resource per dispatcher
 * callback, with _scripts, _index and _scriptExecuted carrying progress between callbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Garrotro.Adf.Data;
using System.Reflection;
using Microsoft.Exchange.WebServices.Data;
using Garrotro.ProjectMate.ExchangeSync.Configuration;

namespace SyncConfig
{
    /// <summary>
    /// Interaction logic for JobConfigurationWindow.xaml
    /// </summary>
    public partial class JobConfigurationWindow : Window
    {
        /// <summary>
        /// The configuration being edited. UpdateControls and UpdateData both dereference it, so it
        /// has to be set before either runs.
        /// </summary>
        private SyncJobConfigurationElement _element;
        /// <summary>
        /// Set only in the Loaded handler. Every CanExecute handler except OK and Apply checks it,
        /// so those commands stay disabled until the window has been laid out.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Manifest resource names queued for the current database update, in run order; _index
        /// points at the next one to run.
        /// </summary>
        private List<string> _scripts;
        private int _index;
        private bool _scriptExecuted;
        /// <summary>
        /// The connection string that the cached _hasAccessRight and _isDbOwner belong to. Any edit
        /// to the server, database or credential boxes yields a different string and drops both
        /// cached values.
        /// </summary>
        private string _oldConnectionString;
        /// <summary>
        /// Null means not yet queried for _oldConnectionString.
        /// </summary>
        private bool? _hasAccessRight;
        private bool? _isDbOwner;
        
        public JobConfigurationWindow()
        {
            InitializeComponent();
            Loaded += JobConfigurationWindow_Loaded;
        }

        [DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SyncJobConfigurationElement Element
        {
            get { return _element; }
            // Every assignment refreshes all controls at once, so a null value fails inside
            // UpdateControls.
            set { _element = value; OnElementChanged(); }
        }

        private void OnElementChanged()
        {
            UpdateControls();
        }

        void JobConfigurationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Window w = Application.Current.MainWindow;
            // Centres over the main window using the measured size, which is why this waits for
            // Loaded. Example: main Left 100 and Width 800 with this ActualWidth 400 gives Left =
            // 100 + (800 - 400) / 2 = 300.
            Left = w.Left + (w.Width - this.ActualWidth) / 2;
            Top = w.Top + (w.Height - this.ActualHeight) / 2;
            _isLoaded = true;
        }

        private void TestSqlConnectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _isLoaded && 
                !string.IsNullOrWhiteSpace(textSqlServer.Text) && 
                !string.IsNullOrWhiteSpace(textDatabase.Text);
        }

        /// <summary>
        /// Reads the text boxes rather than _element, so tests, checks and scripts all use unsaved
        /// edits. A blank user name selects Windows integrated security and ignores the password
        /// box.
        /// </summary>
        private string BuildConnectionString()
        {
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();

            sb.DataSource = textSqlServer.Text;
            sb.InitialCatalog = textDatabase.Text;
            sb.ApplicationName = "ProjectMate Exchange Sync Config";
            if (string.IsNullOrWhiteSpace(textUser.Text))
            {
                sb.IntegratedSecurity = true;
            }
            else
            {
                sb.UserID = textUser.Text;
                sb.Password = textPassword.Password;
                sb.IntegratedSecurity = false;
            }
            return sb.ConnectionString;
        }

        private AdfConnection BuildConnection()
        {
            return new AdfConnection(BuildConnectionString());
        }
        
        private void TestSqlConnectionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Success only shows that the server answered and accepted the login for the named
                // database; the connection is disposed immediately.
                using (AdfConnection db = BuildConnection())
                {
                    db.Open();
                }
                App.ShowMessage("Тестирование соединения с SQL Server завершено успешно");
            }
            catch (Exception ex)
            {
                App.ShowError(ex);
            }
        }

        /// <summary>
        /// Splits the script into batches at lines that contain only "go", in any case and with
        /// surrounding whitespace ignored, and runs each batch separately. Example: "create table
        /// a", "GO", "go", "select 1" gives two batches, because the second "go" finds sb null and
        /// sends nothing. Text after the last separator is sent at the end. The stream is decoded
        /// with the Windows-1251 code page.
        /// </summary>
        private void ExecuteScript(AdfConnection connection, Stream stream)
        {
            using (StreamReader script = new StreamReader(stream, Encoding.GetEncoding(1251)))
            {
                string line;
                StringBuilder sb = null;
                while ((line = script.ReadLine()) != null)
                {
                    if (string.Compare(line.Trim(), "go", StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        if (sb == null) sb = new StringBuilder();
                        sb.AppendLine(line);
                    }
                    else if (sb != null)
                    {
                        ExecuteSql(connection, sb.ToString());
                        sb = null;
                    }
                }
                if (sb != null)
                {
                    ExecuteSql(connection, sb.ToString());
                }
            }
        }

        private void ExecuteSql(AdfConnection connection, string sql)
        {
            using (AdfCommand command = new AdfCommand(sql, connection))
            {
                // Effectively no time limit for a batch.
                command.CommandTimeout = int.MaxValue;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Keeps the last two dot-separated segments, so "SyncConfig.Scripts.Functions.foo.sql"
        /// gives "foo.sql". The name needs at least one dot; every queued name ends in ".sql", so
        /// each has one.
        /// </summary>
        private string GetScriptName(string resourceName)
        {
            string[] parts = resourceName.Split('.');
            return parts[parts.Length - 2] + "." + parts[parts.Length - 1];
        }

        /// <summary>
        /// Runs one queued script per call, each on a fresh connection, and then reschedules itself
        /// at Background priority. The UI can therefore redraw labelScriptName and requery commands
        /// between scripts.
        /// </summary>
        private void InvokeExecuteScript()
        {
            if (_index < _scripts.Count)
            {
                // Stays true while scripts are pending, which disables the update command until
                // the list is exhausted or a script fails.
                _scriptExecuted = true;
                try
                {
                    using (AdfConnection db = BuildConnection())
                    {
                        db.Open();
                        string name = _scripts[_index];
                        labelScriptName.Text = GetScriptName(name);
                        using (Stream script = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
                        {
                            ExecuteScript(db, script);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed script ends the update: the error is shown and the command is
                    // enabled again.
                    _scriptExecuted = false;
                    labelScriptName.Text = null;
                    App.ShowError(ex);
                    return;
                }
                // Advances only after the script has finished without an exception, so the next
                // callback picks up the following resource.
                _index++;
                Dispatcher.BeginInvoke(new Action(InvokeExecuteScript), DispatcherPriority.Background);
            }
            else
            {
                _scriptExecuted = false;
                labelScriptName.Text = null;
            }
        }

        /// <summary>
        /// When the connection string is unchanged, the cached _hasAccessRight is reused whatever
        /// rightName it was computed for. A changed string clears both caches and records the new
        /// string before querying. This window passes only "CleanUpSyncData".
        /// </summary>
        private bool HasAccessRight(string rightName)
        {
            string connectionString = BuildConnectionString();
            if (connectionString == _oldConnectionString)
            {
                if (_hasAccessRight == null)
                {
                    _hasAccessRight = InvokeHasAccessRight(rightName);
                }
            }
            else
            {
                _isDbOwner = null;
                _hasAccessRight = null;
                _oldConnectionString = connectionString;
                _hasAccessRight = InvokeHasAccessRight(rightName);
            }
            return _hasAccessRight.Value;
        }

        private bool InvokeHasAccessRight(string rightName)
        {
            using (AdfConnection db = BuildConnection())
            {
                db.Open();
                using (AdfCommand command = new AdfCommand("select dbo.adfHasAccessRightByName(@p)", db))
                {
                    command.Parameters.AddWithValue("@p", rightName);
                    object result = command.ExecuteScalar();
                    // True only when the scalar is a boxed int 1; null, 0 or any other type gives
                    // false.
                    return (1).Equals(result);
                }
            }
        }

        /// <summary>
        /// Uses the same caching as HasAccessRight and shares _oldConnectionString with it.
        /// Whichever check first sees a changed string clears both cached values, so the other
        /// check re-queries on its next call.
        /// </summary>
        private bool IsDbOwner()
        {
            string connectionString = BuildConnectionString();
            if (connectionString == _oldConnectionString)
            {
                if (_isDbOwner == null)
                {
                    _isDbOwner = InvokeIsDbOwner();
                }
            }
            else
            {
                _isDbOwner = null;
                _hasAccessRight = null;
                _oldConnectionString = connectionString;
                _isDbOwner = InvokeIsDbOwner();
            }
            return _isDbOwner.Value;
        }

        private bool InvokeIsDbOwner()
        {
            using (AdfConnection db = BuildConnection())
            {
                db.Open();
                // IS_MEMBER returns 1 for a member of the role; any other result, including NULL,
                // gives false here.
                using (AdfCommand command = new AdfCommand("select IS_MEMBER('db_owner')", db))
                {
                    object result = command.ExecuteScalar();
                    return (1).Equals(result);
                }
            }
        }

        private void CleanUpSyncDataCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _isLoaded &&
                !string.IsNullOrWhiteSpace(textSqlServer.Text) &&
                !string.IsNullOrWhiteSpace(textDatabase.Text);
        }

        private void CleanUpSyncDataExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Steps run in order: confirmation, then the right check, then the procedure.
                // Declining does nothing, and a missing right raises an exception that the catch
                // below shows.
                if (App.Question("Удаление данных синхронизации с Microsoft Exchange приведет к повторной синхронизации данных всех пользователей. Продолжить?"))
                {
                    if (HasAccessRight("CleanUpSyncData"))
                    {
                        CleanUpSyncData();
                        App.ShowMessage("Данные синхронизации успешно удалены");
                    }
                    else
                        throw new ApplicationException("У вас недостаточно прав для удаления данных синхронизации.");
                }
            }
            catch (Exception ex)
            {
                App.ShowError(ex);
            }
        }

        private void CleanUpSyncData()
        {
            using (AdfConnection db = BuildConnection())
            {
                db.Open();
                using (AdfCommand command = new AdfCommand("exec [exch].[CleanUpSyncData]", db))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        private void UpdateDatabaseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The _scriptExecuted check stops a second update from starting while a queue is still
            // running.
            e.CanExecute = _isLoaded &&
                !string.IsNullOrWhiteSpace(textSqlServer.Text) &&
                !string.IsNullOrWhiteSpace(textDatabase.Text) &&
                !_scriptExecuted;
        }

        private void UpdateDatabaseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Requires db_owner. The queue runs tables.sql first, then every function script,
                // then every procedure script. Embedded .sql resources that match none of these
                // names are never run, and order within a group follows GetManifestResourceNames.
                if (IsDbOwner())
                {
                    string[] scripts = Assembly.GetExecutingAssembly().GetManifestResourceNames().Where(t =>
                        t.EndsWith(".sql", StringComparison.OrdinalIgnoreCase)).ToArray();
                    _scripts = new List<string>();
                    _index = 0;
                    _scripts.AddRange(scripts.Where(t => string.Compare(t, "SyncConfig.Scripts.tables.sql", StringComparison.OrdinalIgnoreCase) == 0));
                    _scripts.AddRange(scripts.Where(t => t.StartsWith("SyncConfig.Scripts.Functions.", StringComparison.OrdinalIgnoreCase)));
                    _scripts.AddRange(scripts.Where(t => t.StartsWith("SyncConfig.Scripts.Procedures.", StringComparison.OrdinalIgnoreCase)));
                    // Execution starts later on the dispatcher, so errors from the scripts are
                    // caught in InvokeExecuteScript, not by the try in this method.
                    Dispatcher.BeginInvoke(new Action(InvokeExecuteScript), DispatcherPriority.Background);
                }
                else
                    throw new ApplicationException("Для обновления базы данных ProjectMate вы должны иметь роль db_owner");
            }
            catch (Exception ex)
            {
                App.ShowError(ex);
            }
        }

        private void TestExchangeConnectionCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _isLoaded && 
                !string.IsNullOrWhiteSpace(textWebServiceUri.Text);
        }

        private ExchangeVersion SelectedExchangeVersion
        {
            get
            {
                // The selected item's Tag holds an ExchangeVersion member name. With nothing
                // selected, the .Tag access throws NullReferenceException; an unknown name makes
                // Enum.Parse throw.
                return (ExchangeVersion)Enum.Parse(
                    typeof(ExchangeVersion),
                    ((System.Windows.Controls.ComboBoxItem)comboExchangeVersion.SelectedItem).Tag.ToString());
            }
        }

        private void TestExchangeConnectionExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ExchangeService service = new ExchangeService(SelectedExchangeVersion);
                service.Url = new Uri(textWebServiceUri.Text, UriKind.Absolute);
                // A blank user name uses the credentials of the account running this program, and
                // the password and domain boxes are ignored.
                if (string.IsNullOrWhiteSpace(textExchangeUser.Text))
                {
                    service.UseDefaultCredentials = true;
                }
                else
                {
                    service.Credentials = new NetworkCredential(textExchangeUser.Text, textExchangeUserPassword.Password, textExchangeUserDomain.Text);
                }
                // Any successful round trip confirms the URL, version and credentials. The 16-item
                // view keeps the response small, and the folders found are discarded.
                service.FindFolders(WellKnownFolderName.MsgFolderRoot, new FolderView(16));
                App.ShowMessage("Тестирование соединения с Exchange Server завершено успешно (" + service.ServerInfo.VersionString + ")");
            }
            catch (Exception ex)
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
                UpdateData();

                // Set only after UpdateData has written every value.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                DialogResult = null;

                App.ShowError(ex);
            }
        }

        private void ApplyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ApplyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // If parsing fails partway, the fields assigned before the failure stay changed on
                // _element.
                UpdateData();
            }
            catch (Exception ex)
            {
                App.ShowError(ex);
            }
        }

        private void UpdateControls()
        {
            // Fills the controls from _element. Display-only floors apply: a stored SyncInterval
            // of 10 shows "30", and a negative LogLife shows "0", while _element keeps the stored
            // values until UpdateData parses the boxes.
            Title = "Параметры подключения (" + _element.Name + ")";
            
            textWebServiceUri.Text = _element.ExchangeWebServiceUri;
            foreach (System.Windows.Controls.ComboBoxItem item in comboExchangeVersion.Items)
            {
                // Selects the first item whose Tag equals the stored version; if none matches, the
                // combo selection is left unchanged.
                if ((string)item.Tag == _element.ExchangeVersion)
                {
                    item.IsSelected = true;
                    break;
                }
            }
            textExchangeUser.Text = _element.UserName;
            textExchangeUserDomain.Text = _element.Domain;
            textExchangeUserPassword.Password = _element.Password;
            textSyncInterval.Text = _element.SyncInterval < 30 ? "30" : _element.SyncInterval.ToString();
            textLogMailbox.Text = _element.LogMailbox;
            textAdminMailbox.Text = _element.AdminMailbox;
            textLogLife.Text = _element.LogLife < 0 ? "0" : _element.LogLife.ToString();

            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(_element.ConnectionString);

            textSqlServer.Text = sb.DataSource;
            textDatabase.Text = sb.InitialCatalog;

            // Integrated security leaves the user box blank, so BuildConnectionString and
            // UpdateData choose integrated security again on the round trip.
            if (sb.IntegratedSecurity)
            {
                textUser.Text = string.Empty;
                textPassword.Password = string.Empty;
            }
            else
            {
                textUser.Text = sb.UserID;
                textPassword.Password = sb.Password;
            }
        }

        private void UpdateData()
        {
            _element.ExchangeWebServiceUri = textWebServiceUri.Text;
            _element.ExchangeVersion = (string)((System.Windows.Controls.ComboBoxItem)comboExchangeVersion.SelectedItem).Tag;
            _element.UserName = textExchangeUser.Text;
            _element.Domain = textExchangeUserDomain.Text;
            _element.Password = textExchangeUserPassword.Password;
            // int.Parse throws FormatException on non-numeric text. The 30 and 0 floors used for
            // display are not re-applied here.
            _element.SyncInterval = int.Parse(textSyncInterval.Text);
            _element.AdminMailbox = textAdminMailbox.Text;
            _element.LogMailbox = textLogMailbox.Text;
            _element.LogLife = int.Parse(textLogLife.Text);

            // A fresh builder is used, so the stored string holds only the server, the database,
            // and either integrated security or the user and password. Other keywords from the
            // previous string, and the application name used by BuildConnectionString, are not
            // kept.
            SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder();

            sb.DataSource = textSqlServer.Text;
            sb.InitialCatalog = textDatabase.Text;
            if (string.IsNullOrWhiteSpace(textUser.Text))
            {
                sb.IntegratedSecurity = true;
            }
            else
            {
                sb.UserID = textUser.Text;
                sb.Password = textPassword.Password;
            }

            _element.ConnectionString = sb.ConnectionString;
        }
    }
}
