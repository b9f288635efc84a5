/*
 * A window for printing labels for sales order positions. Load must be called first. It
 * initializes the view model with the current Mandant, LabelType.VKPosition and
 * Erfassungsart.VKAuft, and can load one document by ID. Without an ID, the window stays open
 * after each print for the next document number. With an ID, it closes after printing. Pressing
 * Return in the document number box sends its text to the binding at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using coreApp = zenlera.Etikettierung.Core;
using cVm = zenlera.Etikettierung.ViewModels;
using wTools = Sagede.OfficeLine.Wawi.Tools;

namespace zenlera.Etikettierung.Views
{
    /// <summary>
    /// Interaktionslogik für vVKPosition.xaml
    /// </summary>
    public partial class vVKPosition : Window
    {
        bool stayOpened = false;
        cVm.vmPositionen vmPositionen = null;

        public vVKPosition()
        {
            InitializeComponent();
            DataContext = vmPositionen = new cVm.vmPositionen();
        }

        public void Load(int? _BelID = null)
        {
            vmPositionen.Init(coreApp.AppCore.Mandant, coreApp.LabelType.VKPosition, wTools.Erfassungsart.VKAuft);
            // A null, zero or negative ID skips loading. For example, Load(1234) loads that
            // document and closes after printing, while Load() keeps the window open.
            if ((_BelID ?? 0) > 0) vmPositionen.LoadBeleg((int)_BelID);

            stayOpened = ((_BelID ?? 0) == 0);
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnDrucken_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled during printing to block a second click. It is re-enabled
            // both on success and on an exception.
            btnDrucken.IsEnabled = false;
            try
            {
                vmPositionen.PrintLabels(false);
                btnDrucken.IsEnabled = true;

                if (stayOpened)
                {
                    // A fresh vmBeleg replaces the printed document, so the form is empty for the
                    // next entry.
                    vmPositionen.Beleg = new cVm.vmBeleg();
                    txtBelegnummer.Focus();
                }
                else
                    Close();
            }
            catch (Exception ex)
            {
                ExMessageBox.Show(ex);
                btnDrucken.IsEnabled = true;
            }
        }

        private void txtBelegnummer_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    e.Handled = true;
                    var tbItem = (TextBox)sender;
                    // UpdateSource pushes the text to the view model now, rather than waiting for
                    // the binding's own update trigger. Marking the key handled keeps Return from
                    // going any further.
                    var be = System.Windows.Data.BindingOperations.GetBindingExpression(tbItem, TextBox.TextProperty);
                    if (be != null) be.UpdateSource();
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            coreApp.Tools.DoEventsInUiIsolation();
            txtBelegnummer.Focus();
        }
    }
}
