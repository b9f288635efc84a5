/*
 * Builds the article group tree for the current Mandant. vmTreeView reads every group with its
 * parent from KHKArtikelgruppen and nests the groups into TreeViewItem objects. Each TreeViewItem
 * pushes a change of its selection down to all of its descendants. AppCore.Mandant must be set
 * before the view model is created, because the query runs in the constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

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
            // A parent value of 'EMPTY' is mapped to NULL, so top-level groups get a null key and
            // are found by subItems(null). The ORDER BY fixes the order of the children in the
            // tree.
            cmd.CommandText = "SELECT Hauptartikelgruppe, CASE WHEN VaterArtikelgruppe = 'EMPTY' THEN NULL ELSE VaterArtikelgruppe END AS VaterArtikelgruppe, Artikelgruppe, Bezeichnung FROM KHKArtikelgruppen WHERE Mandant=@Mandant ORDER BY Hauptartikelgruppe, CASE WHEN VaterArtikelgruppe = 'EMPTY' THEN NULL ELSE VaterArtikelgruppe END, Artikelgruppe";
            cmd.AppendInParameter("Mandant", typeof(short), AppCore.Mandant.Id);

            // Pairs of parent group (null at the top) and group
            var gruppen = new List<KeyValuePair<string, string>>();
            using (IGenericReader rd = cmd.ExecuteReader())
            {
                while (rd.Read())
                {
                    gruppen.Add(new KeyValuePair<string, string>(rd.GetNullableString("VaterArtikelgruppe"), rd.GetString("Artikelgruppe")));
                }
            }

            // Each group once, under its parent group
            TreeViewItem[] subItems(string _Vater) => gruppen.Where(g => g.Key == _Vater).Select(g => g.Value).Distinct()
                .Select(g => new TreeViewItem(g, subItems(g))).ToArray();

            // Only groups whose parent chain reaches a top-level group get attached, so any other
            // group does not appear in the tree.
            foreach (TreeViewItem item in subItems(null))
                Artikelgruppen.Add(item);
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
                // Children are updated only when SetProperty reports a change. Each child's setter
                // repeats this step, so the new value reaches every descendant.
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
            // Leaves keep SubItems null instead of an empty collection, which is why the
            // IsSelected setter checks for null.
            if (_Items != null && _Items.Length > 0)
                this.SubItems = new ObservableCollection<TreeViewItem>(_Items);
        }
    }
}
