using System;
using System.Windows;

namespace Zenvovex.Views
{
    /// <summary>
    /// Modal prompt for the agency's plug-in API key. OK runs the validator: null closes the dialog
    /// with the key, a message is shown in the dialog, which stays open. Cancel or closing gives null.
    /// </summary>
    public partial class ApiKeyDialog : Window
    {
        private readonly Func<string, string> validate;
        private string key;

        private ApiKeyDialog(Func<string, string> validate)
        {
            this.validate = validate;
            InitializeComponent();
        }

        public static string Prompt(Func<string, string> validate)
        {
            var dialog = new ApiKeyDialog(validate);
            return dialog.ShowDialog() == true ? dialog.key : null;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            string candidate = KeyBox.Text.Trim();
            string message = validate(candidate);
            if (message != null)
            {
                MessageText.Text = message;
                return;
            }

            key = candidate;
            DialogResult = true;
        }
    }
}
