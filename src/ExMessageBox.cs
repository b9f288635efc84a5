using System;
using System.Windows;

namespace zenlera.Etikettierung
{
    /// <summary>
    /// Shows an error to the user: a MessageException by its message, any other with its full text.
    /// </summary>
    public static class ExMessageBox
    {
        public static void Show(Exception _Exception)
        {
            string text = _Exception is Core.MessageException ? _Exception.Message : _Exception.ToString();
            MessageBox.Show(text, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
