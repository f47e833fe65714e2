using System.Windows;

namespace UniversalTools.UserControlls
{
    /// <summary>
    /// Asks for one line of text; OK closes with DialogResult true and Input holding the text.
    /// </summary>
    public partial class InputPopUp : Window
    {
        public string DialogTitle { get; }
        public string Message { get; }
        public string Input { get; set; } = "";

        public InputPopUp(string title, string message)
        {
            DialogTitle = title;
            Message = message;
            InitializeComponent();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
