/*
 * A window that builds its XAML and binds it to a new vmTreeView. The view model is also kept in a
 * field.
 */
using System.Windows;
using zenlera.Etikettierung.ViewModels;
using coreApp = zenlera.Etikettierung.Core;

namespace zenlera.Etikettierung.Views
{
    public partial class vAuswahlArtikelGruppe
    {
        vmTreeView VmTreeView = null;
        public vAuswahlArtikelGruppe()
        {
            InitializeComponent();
            DataContext = VmTreeView = new vmTreeView();
        }
    }
}
