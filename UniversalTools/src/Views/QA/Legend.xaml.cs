/*
 * Code-behind for a legend window that only closes itself when its close button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace UniversalTools.Views.QA {
    /// <summary>
    /// Interaction logic for Legend.xaml
    /// </summary>
    public partial class Legend : Window
    {
        public Legend() {
            InitializeComponent();
        }

        /// <summary>
        /// Ends the window through Window.Close.
        /// </summary>
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
