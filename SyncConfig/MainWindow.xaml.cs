using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using Garrotro.ProjectMate.ExchangeSync.Configuration;

namespace SyncConfig
{
	/// <summary>
	/// Логика взаимодействия для MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		private bool _dirty = false;
		private Configuration _configuration = null;
		private SyncServiceConfigurationSection _configurationSection = null;
		private ObservableCollection<SyncJobConfigurationElement> _configurationElements =
			new ObservableCollection<SyncJobConfigurationElement>();

		private string _configServiceAbsPath;
		private readonly string _configServiceConfigFileFullName = 
			"Garrotro.ProjectMate.ExchangeSync.exe.config";

		internal readonly string ConfigServiceLogsDirDefaultAbsPath = Path.GetTempPath();

		/// <summary>
		/// Конструктор по умолчанию
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
			
			Loaded += MainWindow_Loaded;
			Closing += MainWindow_Closing;
		}
		
		/// <summary>
		/// Обработчик события модального окна "Загружено"
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainWindow_Loaded(
			object sender, 
			RoutedEventArgs e)
		{
			try
			{
				String fullPathName = ((App)App.Current).ServicePath;
				// The configuration opens at startup only when the application was given a service
				// path.
				if (!String.IsNullOrWhiteSpace(fullPathName))
				{
					_configServiceAbsPath = fullPathName;
					LoadConfiguration(fullPathName);
				}

			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Обработчик запроса на закрытие модального окна
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainWindow_Closing(
			object sender, 
			System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				if (_dirty)
				{
					var messageBoxResult = App.Question(
						"Сохранить конфигурационный файл?",
						MessageBoxButton.YesNoCancel);

					// Cancel keeps the window open. No closes it without saving.
					if (messageBoxResult == MessageBoxResult.Cancel)
					{
						e.Cancel = true;
					}

					if (messageBoxResult == MessageBoxResult.Yes)
					{
						// Yes saves through the same command as the toolbar button.
						this.buttonSave.Command.Execute(null);
					}
				}
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Обработчик команды CanExecute для команды ApplicationCommands.Open
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OpenCanExecute(
			object sender, 
			System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Обработчик команды Executed для команды ApplicationCommands.Open
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OpenExecuted(
			object sender, 
			System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			try
			{
				Microsoft.Win32.OpenFileDialog dlg = 
					new Microsoft.Win32.OpenFileDialog();
				dlg.DefaultExt = ".exe";
				dlg.Filter = "Исполняемые файлы (*.exe)|*.exe";

				if (dlg.ShowDialog() == true)
				{
					_configServiceAbsPath = dlg.FileName;

					LoadConfiguration(_configServiceAbsPath);
				}
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Загрузка конфигурации
		/// </summary>
		/// <param name="pathName">Полный путь к исполняемому файлу</param>
		private void LoadConfiguration(String pathName)
		{
			// This takes the path of the executable, not of its .config file.
			_configuration = ConfigurationManager.OpenExeConfiguration(pathName);

			_configurationSection =
				(SyncServiceConfigurationSection)_configuration.GetSection("syncService");

			// A new collection replaces the old one, so opening another file drops unsaved changes
			// to the list.
			_configurationElements = new ObservableCollection<SyncJobConfigurationElement>();
			foreach (SyncJobConfigurationElement element in _configurationSection.Jobs)
			{
				_configurationElements.Add(element);
			}

			this.listJobs.ItemsSource = _configurationElements;

			// The grid is collapsed in the markup until a configuration has loaded.
			this.gridContent.Visibility = Visibility.Visible;
		}

		/// <summary>
		/// Обработчик команды CanExecute для команды ApplicationCommands.Save
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SaveCanExecute(
			object sender,
			System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _configuration != null && _dirty == true;
		}

		/// <summary>
		/// Обработчик команды Executed для команды ApplicationCommands.Save
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SaveExecuted(
			object sender, 
			System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			try
			{
				// Удаление удаленных

				var removeElements = new System.Collections.Generic.List<SyncJobConfigurationElement>();

				// Removals are collected into a list first because the section's Jobs collection
				// is changed only after both loops, so no collection is modified while it is being
				// enumerated. Edited jobs need no step here: the list holds the same element
				// objects as the section.
				foreach (SyncJobConfigurationElement element in _configurationSection.Jobs)
				{
					if (!_configurationElements.Contains(element))
					{
						removeElements.Add(element);
					}
				}

				// Добавление вновь созданных
				
				var newElements = new System.Collections.Generic.List<SyncJobConfigurationElement>();

				foreach (SyncJobConfigurationElement element in _configurationElements)
				{
					// A job that is not in the section yet is new; a deleted job of the same name
					// leaves the section before it is added.
					if (!_configurationSection.Jobs.Cast<SyncJobConfigurationElement>().Contains(element))
					{
						newElements.Add(element);
					}
				}

				// Действия над элемментом секции конфигурации

				foreach (SyncJobConfigurationElement element in removeElements)
				{
					_configurationSection.Jobs.Remove(element);
				}

				foreach (SyncJobConfigurationElement element in newElements)
				{
					_configurationSection.Jobs.Add(element);
				}

				_configuration.Save();

				// The flag is cleared only after a successful save, so after a failure closing the
				// window still asks.
				_dirty = false;
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Обработчик команды CanExecute для команды ApplicationCommands.New
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NewCanExecute(
			object sender, 
			System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			// New needs a loaded section, which it uses for creating the element and checking
			// names.
			e.CanExecute = _configuration != null;
		}

		/// <summary>
		/// Обработчик команды Executed для команды ApplicationCommands.New
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NewExecuted(
			object sender,
			System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			try
			{
				// The created element is not in the section yet. Save adds it.
				SyncJobConfigurationElement element = _configurationSection.Jobs.CreateElement();

				element.Name = GetUniqueJobName();
				element.ConnectionString = "Data Source=localhost;Initial Catalog=PJMDB;Integrated Security=true";
				element.ExchangeWebServiceUri = "https://localhost/EWS/Exchange.asmx";
				element.UserName = null;
				element.Domain = null;
				element.Password = null;

				if (new JobConfigurationWindow { Element = element }.ShowDialog() == true)
				{
					_configurationElements.Add(element);
					_dirty = true;
				}
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Обработчик команды CanExecute для команды ApplicationCommands.Delete
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteCanExecute(
			object sender,
			System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.listJobs != null && this.listJobs.SelectedItem != null;
		}

		/// <summary>
		/// Обработчик команды Executed для команды ApplicationCommands.Delete
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DeleteExecuted(object sender,
			System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			try
			{
				if (App.Question("Удалить?"))
				{
					var element = (SyncJobConfigurationElement)this.listJobs.SelectedItem;
					
					// Only the working list changes. The section keeps the job until Save.
					_configurationElements.Remove(element);
					
					_dirty = true;
				}
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Обработчик команды CanExecute для команды ApplicationCommands.Properties
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PropertiesCanExecute(
			object sender,
			System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = this.listJobs != null && this.listJobs.SelectedItem != null;
		}

		/// <summary>
		/// Обработчик команды Executed для команды ApplicationCommands.Properties
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PropertiesExecuted(
			object sender,
			System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			try
			{
				if (new JobConfigurationWindow { Element = (SyncJobConfigurationElement)listJobs.SelectedItem }.ShowDialog() == true)
				{
					_dirty = true;
				}
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Обработчик запроса данных команды ApplicationCommands.Help
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ServiceParametersCanExecute(
			object sender,
			System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// Обработчик команды Executed для команды ApplicationCommands.Help
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ServiceParametersExecuted(
			object sender, 
			System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			try
			{
				// Определение видимости кнопки "Сохранить"

				if (this.buttonSave.Command.CanExecute(null))
				{
					// If the user refuses, the service dialog is not opened.
					if (!App.Question("Необходимо сохранить конфигурационный файл. Продолжить?")) return;
					this.buttonSave.Command.Execute(null);
				}
				
				// Запуск окна-диалога управления службой

				var app = (App)App.Current;
				if (app.CheckService(_configServiceAbsPath))
				{
					var control = new ServiceControllerWindow(this);
					control.ShowDialog();
				}
			}
			catch (Exception ex)
			{
				App.ShowError(ex);
			}
		}

		/// <summary>
		/// Получение уникального имени для новой синхронизации
		/// </summary>
		/// <returns></returns>
		private string GetUniqueJobName()
		{
			int number = 1;

			while (true)
			{
				string name = String.Format("Синхронизация {0}", number);
				if (!_configurationSection.Jobs.Contains(name) &&
					!_configurationElements.Any(element => element.Name == name)) return name;
				number ++;
			}
		}
	}
}
