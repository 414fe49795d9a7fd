/*
 * Fills a combo box from one of three queries, chosen by the list kind, and binds one column of
 * the first returned table as both shown text and value. If a non-blank value is given, it then
 * shows the text of the first row whose key matches.
 */
using System.Windows.Forms;
using System.Data;

namespace App.Menus
{
   internal static class ComboBoxBinder
   {
      internal static void BindComboBox(ComboBox comboBox, string listKind, string selectedValue)
      {
         DataSet _dt;
         // Any list kind matching neither of the first two lookups falls through to the third
         // query.
         if (listKind == StringTable.Lookup(110448))
            _dt = TorlevikApi.Api.Zselect(Labels.DefaultLabel, StringTable.Lookup(599088));
         else if (listKind == StringTable.Lookup(599215))
            _dt = TorlevikApi.Api.Zselect(Labels.DefaultLabel, StringTable.Lookup(599228));
         else
            _dt = TorlevikApi.Api.Zselect(Labels.DefaultLabel, StringTable.Lookup(599402));

         // A null result or a set with no tables leaves the combo box untouched.
         if (_dt == null)
            return;

         if (_dt.Tables.Count == 0)
            return;

         comboBox.DataSource = _dt.Tables[0];
         comboBox.DisplayMember = StringTable.Lookup(152796);
         comboBox.ValueMember = StringTable.Lookup(152796);

         // TrimEnd makes an all-space value count as blank, so no row is searched.
         if (selectedValue.TrimEnd() != "")
         {
            int _index = 0;
            foreach (DataRow _dr in _dt.Tables[0].Rows)
            {
               if (_dr[StringTable.Lookup(20582)].ToString() == selectedValue)
               {
                  comboBox.SelectedItem = _index;
                  comboBox.Text = _dr[StringTable.Lookup(152796)].ToString();
                  break;
               }
               _index++;
            }
         }
      }
   }
}
