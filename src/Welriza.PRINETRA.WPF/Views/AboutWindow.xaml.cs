/*
 * Shows an about dialog whose text is a fixed product label followed by the executing assembly's
 * version number.
 */
using System.Reflection;
using System.Windows;

namespace Welriza.PRINETRA.WPF.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            
            aboute.Text = "Brightpath Monitor Widget v" + Assembly.GetExecutingAssembly().GetName().Version;
        }

    }
}
