/*
 * An article search dialog. Changes to the filter text, the filter kind, the checkboxes or a
 * refresh all restart a 500 ms timer. When the timer fires, it runs DBLayer.GetArtikel on a
 * BackgroundWorker with the view model as its query. The completion handler then refills the bound
 * Artikel collection on the UI thread. Double-clicking a selected row closes the dialog, and
 * ShowDialog then returns that Artikelnummer. Escape or closing the window any other way returns
 * null.
 */
using System;
using vm = zenlera.Etikettierung.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using core = zenlera.Etikettierung.Core;
using models = zenlera.Etikettierung.Models;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.Generic;

namespace zenlera.Etikettierung.Views
{
    public partial class vArtikelSuche
    {
        /// <summary>
        /// The view model is both the DataContext and the query passed to GetArtikel, which reads
        /// it on the worker thread.
        /// </summary>
        vm.vmArtikelSuche VmArtikelSuche = new vm.vmArtikelSuche();
        readonly BackgroundWorker backgroundWorker = new BackgroundWorker();
        DispatcherTimer timer = new DispatcherTimer();


        /// <summary>
        /// This stays null unless a row is chosen by double-click.
        /// </summary>
        string ReturnString = null;

        public vArtikelSuche(string _Artikelnummer = null)
        {
            InitializeComponent();

            // The combo box lists every FilterArten value and starts on the first one.
            cmbFilter.ItemsSource = Enum.GetValues(typeof(vm.vmArtikelSuche.FilterArten)).Cast<vm.vmArtikelSuche.FilterArten>();
            cmbFilter.SelectedIndex = 0;

            // BackgroundWorker initialisieren
            backgroundWorker.DoWork += backgroundWorker_DoWork;
            backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;

            // Timer initialisieren
            timer.Interval = TimeSpan.FromMilliseconds(500);
            timer.Tick += timer_Tick;

            // A passed article number prefills the filter and switches the filter kind to
            // Artikelnummer.
            if (!string.IsNullOrWhiteSpace(_Artikelnummer))
            {
                VmArtikelSuche.FilterText = _Artikelnummer;
                VmArtikelSuche.FilterArt = vm.vmArtikelSuche.FilterArten.Artikelnummer;
            }

            DataContext = VmArtikelSuche;
        }

        /// <summary>
        /// This hides Window.ShowDialog with a version that returns the chosen article number
        /// instead of a bool?. It blocks until the window closes.
        /// </summary>
        public string ShowDialog(Window _Owner)
        {
            if (_Owner != null) this.Owner = _Owner;
            base.ShowDialog();

            return ReturnString;
        }

        #region Private Methods

        private void timer_Tick(object sender, EventArgs e)
        {
            // While a query is still running, the timer is left enabled, so it checks again every
            // 500 ms until the worker is free.
            if (backgroundWorker.IsBusy)
                return;

            // Disabling the timer means one burst of changes leads to only one query.
            timer.IsEnabled = false;
            backgroundWorker.RunWorkerAsync();
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = core.AppCore.DBLayer.GetArtikel(VmArtikelSuche);
        }

        /// <summary>
        /// Runs back on the UI thread, where the bound collection may be changed. An exception in
        /// DoWork is shown instead of a result.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The list is cleared before the error check, so a failed query leaves it empty.
            VmArtikelSuche.Artikel.Clear();
            if (e.Error != null)
            {
                ExMessageBox.Show(e.Error);
                return;
            }
            foreach (models.Artikel obj in (List<models.Artikel>)e.Result)
                VmArtikelSuche.Artikel.Add(obj);
        }

        #endregion Private Methods

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    e.Handled = true;
                    Close();
                    break;
            }
        }

        private void txtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Stop then Start resets the interval. Typing "ABC" quickly therefore runs one query,
            // 500 ms after the last key.
            timer.Stop();
            timer.Start();
        }

        private void cmbFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }

        private void chk_CheckChanged(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }

        private void mniRefresh_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            timer.Stop();
            timer.Start();
        }

        private void dgArtikel_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with no selected row leaves the dialog open.
            if (VmArtikelSuche.SelectedArtikel != null)
            {
                ReturnString = VmArtikelSuche.SelectedArtikel.Artikelnummer;
                Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtFilter.Focus();
        }
    }
}
