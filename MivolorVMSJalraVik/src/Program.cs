using System;
using System.Threading;
using System.Windows.Forms;
using Mivolor.VMS.Client;
using Mivolor.VMS.Install;
using Mivolor.VMS.Multimedia;
using Mivolor.VMS.JalraVik.Properties;
using Mono.Unix;
using Mono.Unix.Native;

namespace Mivolor.VMS.JalraVik
{
    /// <summary>
    /// Класс главного приложения.
    /// </summary>
    internal static class Program
    {
        #region FIELDS

        /// <summary>
        /// Главное окно приложения.
        /// </summary>
        private static MainForm _mainForm;

        #endregion

        #region Properties

        /// <summary>
        /// Главное окно приложения. Только для чтения.
        /// </summary>
        public static MainForm MainForm
        {
            // The window is built on first access, so the stop path returns without ever creating
            // it.
            get { return Program.GetOrCreateMainForm(); }
        }

        #endregion Properties

        #region METHODS

        /// <summary>
        /// Главный метод приложения.
        /// </summary>
        [STAThread]
        private static void Main(string[] arguments)
        {
            // Set first so everything logged during startup, including a failed handover, carries
            // this service name.
            DebugLog.SetServiceName("archivePlayer");

            if (GlobalAppFlags.EnableNextMainReleaseFeatures)
            {
                // Passing strictversion keeps this copy running instead of handing over to a newer
                // installed version.
                if (!ProgramArgsParser.IsArgumentGiven(arguments, "strictversion"))
                {
                    // A successful handover ends this process before any window or culture setup.
                    if (Program.RunLastUpdate())
                    {
                        return;
                    }
                }
            }

            Application.EnableVisualStyles();
            // Must run before the first window is created, otherwise Windows Forms throws.
            Application.SetCompatibleTextRenderingDefault(false);

            // Done before the main form is built so its resources load in the interface language.
            RSArchivePlayerCulture.Initialize();

            if ((arguments.Length > 0) && (arguments[0] != null))
            {
                // Only the first argument is checked, case-insensitively; -stop and /stop close
                // the running player and exit without opening a window.
                if (arguments[0].ToLower().In("-stop", "/stop"))
                {
                    ApplicationHelper.ClosePlayerApplication(30000);

                    return;
                }
            }

            Program.CloseOnTerminateSignal();
            Application.Run(Program.MainForm);
        }

        /// <summary>
        /// Закрытие главного окна по сигналу SIGTERM, как из меню "Выход": под Mono так приходит
        /// CloseMainWindow от "-stop".
        /// </summary>
        private static void CloseOnTerminateSignal()
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return;
            }

            var signal = new UnixSignal(Signum.SIGTERM);
            var thread = new Thread(() =>
            {
                signal.WaitOne();
                Program.MainForm.BeginInvoke(new MethodInvoker(Program.MainForm.Close));
            });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Получения экземпляра главного окна приложения.
        /// </summary>
        private static MainForm GetOrCreateMainForm()
        {
            if (_mainForm == null)
            {
                _mainForm = new MainForm();
            }

            return _mainForm;
        }

        /// <summary>
        /// Запуск последнего установленного обновления приложения.
        /// </summary>
        private static bool RunLastUpdate()
        {
            // Any failure is shown to the user and treated as no handover, so normal startup
            // continues.
            try
            {
                return ApplicationHelper.RunLastUpdate(ApplicationHelper.PlayerApplicationName);
            }
            catch (Exception x)
            {
                Program.ShowError(null, Resources.Program_CannotStartUpdated, x);
            }

            return false;
        }

        /// <summary>
        /// Отображение сообщения для предупреждения
        /// </summary>
        /// <param name="owner">Окно, препятствующее операциям за его пределами, пока отображается окно сообщения.</param>
        /// <param name="message">Текст сообщения, которое необходимо отобразить.</param>
        public static void ShowWarning(Form owner, string message)
        {
            // A null message throws; a null owner shows an unowned box.
            if (message == null)
            {
                throw new ArgumentNullException();
            }

            if (owner == null)
            {
                MessageBox.Show(message, Resources.Common_ShowWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show(owner, message, Resources.Common_ShowWarningCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Шаблонный метод показа сообщений об ошибках.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        /// <param name="exception">Экземпляр объекта исключения.</param>
        /// <param name="owner">Владелец сообщения.</param>
        public static void ShowError(IWin32Window owner, string message, Exception exception)
        {
            ErrorForm.ShowError(owner, message, exception);
        }

        #endregion METHODS
    }
}
