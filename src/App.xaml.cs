/*
 * Starts the application: a static constructor makes every WPF element format with the user's
 * current culture, and startup builds the single AppVM and hands it to the main window, which it
 * then shows.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

namespace Consolidator
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private AppVM appVM;

        static App()
        {
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            appVM = new AppVM();
            MainWindow window = new MainWindow(appVM);
            window.Show();
        }
    }
}
