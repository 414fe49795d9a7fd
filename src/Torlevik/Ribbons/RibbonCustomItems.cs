/*
 * Ribbon button and combo box items that each keep a reference to their paired item, plus an
 * assembly string on the combo box.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using TorlevikApi;


namespace Torlevik.Ribbons
{
	[System.ComponentModel.DesignerCategory("")]
	internal class RibbonCustomButtonItem: ButtonItem
	{
		internal RibbonCustomComboBoxItem ComboBoxChild;
	}

	[System.ComponentModel.DesignerCategory("")]
	internal class RibbonCustomComboBoxItem: ComboBoxItem
	{
		internal ButtonItem ButtonHost;
		internal string Assembly="";
	}
}
