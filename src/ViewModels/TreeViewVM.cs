using System.Collections.ObjectModel;

using zenlera.Etikettierung.Core;
using Sagede.OfficeLine.Data;

namespace zenlera.Etikettierung.ViewModels
{
    class vmTreeView
    {
        public ObservableCollection<TreeViewItem> Artikelgruppen { get; private set; }
        public vmTreeView()
        {
            Artikelgruppen = new ObservableCollection<TreeViewItem>();

            IGenericCommand cmd = AppCore.Mandant.CreateCommand();
            cmd.CommandText = "SELECT Hauptartikelgruppe, CASE WHEN VaterArtikelgruppe = 'EMPTY' THEN NULL ELSE VaterArtikelgruppe END AS VaterArtikelgruppe, Artikelgruppe, Bezeichnung FROM KHKArtikelgruppen WHERE Mandant=@Mandant ORDER BY Hauptartikelgruppe, CASE WHEN VaterArtikelgruppe = 'EMPTY' THEN NULL ELSE VaterArtikelgruppe END, Artikelgruppe";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            using (IGenericReader rd = cmd.ExecuteReader())
            {
                while (rd.Read())
                {
                }
            }

            
            TreeViewItem[] subitems = new TreeViewItem[]{ new TreeViewItem("1.1"), new TreeViewItem("1.2"), new TreeViewItem("1.3") };

            Artikelgruppen.Add(new TreeViewItem("1", subitems));
        }
    }

    public class TreeViewItem : vmBase
    {
        public string Name { get; private set; }
        public ObservableCollection<TreeViewItem> SubItems { get; private set; }
        
        private bool? isSelected=false;
        public bool? IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                if (SetProperty(ref this.isSelected, value))
                {
                    if (SubItems != null)
                    {
                        foreach(TreeViewItem subitem in SubItems)
                        {
                            subitem.IsSelected = value;
                        }
                    }
                }
            }
        }

        public TreeViewItem(string _Name, TreeViewItem[] _Items = null)
        {
            this.Name = _Name;
            if (_Items != null && _Items.Length > 0)
                this.SubItems = new ObservableCollection<TreeViewItem>(_Items);
        }
    }
}
