/*
 * Repaints an Office 2007 color table flat by turning each chosen two-color gradient into a solid
 * fill of its start color. The one entry point edits the given table in place and returns nothing,
 * so the caller must pass the table the renderer will draw from. Each call goes through
 * FlattenGradient, which builds a new gradient and never changes the old one. Top and highlight
 * slots are then often pointed at the same new object as the matching bottom slot, so the two
 * halves of a control paint in one color.
 */
namespace App.Menus
{
    using System;
    using System.Windows.Forms;
    using DevComponents.DotNetBar.Rendering;
    using DevComponents.DotNetBar;

    /// <summary>
    /// Holds no state; every call works only on the table passed in.
    /// </summary>
    internal static class Office2007ThemeFixer
    {
        /// <summary>
        /// Returns a new gradient whose start and end are both the input's start color, so its end
        /// color is dropped. For example, a gradient from light blue to dark blue becomes light
        /// blue to light blue, a solid fill.
        /// </summary>
        private static LinearGradientColorTable FlattenGradient(LinearGradientColorTable gradient)
        {
            // The object cast compares references and skips any overloaded == operator, so an
            // unset slot passes through as null and is not filled in.
            if ((object)gradient == null)
            {
                return null;
            }
            // Running this on a gradient that is already flat gives the same colors back, so
            // flattening a slot twice changes nothing visible.
            return new LinearGradientColorTable(gradient.Start, gradient.Start);
        }
        /// <summary>
        /// Needs a non-null table whose nested groups are all set, because each line reads through
        /// several properties without null checks. Each slot is flattened before it is copied, so
        /// its source must be processed first.
        /// </summary>
        internal static void FlattenOffice2007Gradients(Office2007ColorTable colorTable)
        {
            // The title background is flattened on its own, while the top background is taken from
            // the bottom one just below.
            colorTable.RibbonBar.Default.BottomBackground = FlattenGradient(colorTable.RibbonBar.Default.BottomBackground);
            colorTable.RibbonBar.Default.TitleBackground = FlattenGradient(colorTable.RibbonBar.Default.TitleBackground);
            // Assigns the new flat bottom gradient so the ribbon bar's top and bottom halves share
            // one color.
            colorTable.RibbonBar.Default.TopBackground = colorTable.RibbonBar.Default.BottomBackground;
            colorTable.RibbonBar.MouseOver.BottomBackground = FlattenGradient(colorTable.RibbonBar.MouseOver.BottomBackground);
            colorTable.RibbonBar.MouseOver.TitleBackground = FlattenGradient(colorTable.RibbonBar.MouseOver.TitleBackground);
            colorTable.RibbonBar.MouseOver.TopBackground = colorTable.RibbonBar.MouseOver.BottomBackground;
            // These ribbon panel and tab strip slots are flattened separately, so each keeps its
            // own start color.
            colorTable.RibbonControl.PanelBottomBackground = FlattenGradient(colorTable.RibbonControl.PanelBottomBackground);
            colorTable.RibbonControl.PanelTopBackground = FlattenGradient(colorTable.RibbonControl.PanelTopBackground);
            colorTable.RibbonControl.TabsBackground = FlattenGradient(colorTable.RibbonControl.TabsBackground);
            // The quick access toolbar and the active form caption follow the same pattern:
            // flatten the bottom gradient, then reuse it for the top.
            colorTable.QuickAccessToolbar.Active.BottomBackground = FlattenGradient(colorTable.QuickAccessToolbar.Active.BottomBackground);
            colorTable.QuickAccessToolbar.Active.TopBackground = colorTable.QuickAccessToolbar.Active.BottomBackground;
            colorTable.Form.Active.CaptionBottomBackground = FlattenGradient(colorTable.Form.Active.CaptionBottomBackground);
            colorTable.Form.Active.CaptionTopBackground = colorTable.Form.Active.CaptionBottomBackground;
            colorTable.TabControl.Default.BottomBackground = FlattenGradient(colorTable.TabControl.Default.BottomBackground);
            colorTable.TabControl.Default.TopBackground = colorTable.TabControl.Default.BottomBackground;
            // Enum.GetNames returns the button color names in the order of their values, and each
            // name is used as a key into ButtonItemColors.
            foreach (String buttonColor in Enum.GetNames(typeof(eButtonColor)))
            {
                // Stops the whole loop at the first name that equals the looked-up string, so that
                // name and every name after it keep their gradients.
                if (buttonColor == StringTable.Lookup(20598))
                {
                    break;
                }
                // The flat bottom background is reused for the bottom highlight, top and top
                // highlight, so a button shows one color in its default state.
                colorTable.ButtonItemColors[buttonColor].Default.BottomBackground = FlattenGradient(colorTable.ButtonItemColors[buttonColor].Default.BottomBackground);
                colorTable.ButtonItemColors[buttonColor].Default.BottomBackgroundHighlight = colorTable.ButtonItemColors[buttonColor].Default.BottomBackground;
                colorTable.ButtonItemColors[buttonColor].Default.TopBackground = colorTable.ButtonItemColors[buttonColor].Default.BottomBackground;
                colorTable.ButtonItemColors[buttonColor].Default.TopBackgroundHighlight = colorTable.ButtonItemColors[buttonColor].Default.BottomBackground;
                // Hover state gets the same treatment, with all four slots set to the flat bottom
                // gradient.
                colorTable.ButtonItemColors[buttonColor].MouseOver.BottomBackground = FlattenGradient(colorTable.ButtonItemColors[buttonColor].MouseOver.BottomBackground);
                colorTable.ButtonItemColors[buttonColor].MouseOver.BottomBackgroundHighlight = colorTable.ButtonItemColors[buttonColor].MouseOver.BottomBackground;
                colorTable.ButtonItemColors[buttonColor].MouseOver.TopBackground = colorTable.ButtonItemColors[buttonColor].MouseOver.BottomBackground;
                colorTable.ButtonItemColors[buttonColor].MouseOver.TopBackgroundHighlight = colorTable.ButtonItemColors[buttonColor].MouseOver.BottomBackground;
                // In the pressed state the top slot is set before the highlights, but all three
                // take the same flat bottom gradient, so the order makes no difference.
                colorTable.ButtonItemColors[buttonColor].Pressed.BottomBackground = FlattenGradient(colorTable.ButtonItemColors[buttonColor].Pressed.BottomBackground);
                colorTable.ButtonItemColors[buttonColor].Pressed.TopBackground = colorTable.ButtonItemColors[buttonColor].Pressed.BottomBackground;
                colorTable.ButtonItemColors[buttonColor].Pressed.BottomBackgroundHighlight = colorTable.ButtonItemColors[buttonColor].Pressed.BottomBackground;
                colorTable.ButtonItemColors[buttonColor].Pressed.TopBackgroundHighlight = colorTable.ButtonItemColors[buttonColor].Pressed.BottomBackground;
            }
            // Removes every entry from both collections instead of flattening them one by one.
            colorTable.RibbonButtonItemColors.Clear();
            colorTable.MenuButtonItemColors.Clear();
            // Goes through every ribbon tab color name with no early stop, unlike the button loop
            // above.
            foreach (String tabColor in Enum.GetNames(typeof(eRibbonTabColor)))
            {
                colorTable.RibbonTabItemColors[tabColor].Default.Background = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].Default.Background);
                // The highlight gets its own new flat gradient built from the already flat
                // background, so it matches in color but is a separate object.
                colorTable.RibbonTabItemColors[tabColor].Default.BackgroundHighlight = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].Default.Background);
                colorTable.RibbonTabItemColors[tabColor].MouseOver.Background = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].MouseOver.Background);
                colorTable.RibbonTabItemColors[tabColor].MouseOver.BackgroundHighlight = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].MouseOver.Background);
                colorTable.RibbonTabItemColors[tabColor].Selected.Background = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].Selected.Background);
                colorTable.RibbonTabItemColors[tabColor].Selected.BackgroundHighlight = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].Selected.Background);
                colorTable.RibbonTabItemColors[tabColor].SelectedMouseOver.Background = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].SelectedMouseOver.Background);
                colorTable.RibbonTabItemColors[tabColor].SelectedMouseOver.BackgroundHighlight = FlattenGradient(colorTable.RibbonTabItemColors[tabColor].SelectedMouseOver.Background);
            }
            // Each tab group keeps only its background start color, which its highlight then
            // shares.
            foreach (String groupColor in Enum.GetNames(typeof(eRibbonTabGroupColor)))
            {
                colorTable.RibbonTabGroupColors[groupColor].Background = FlattenGradient(colorTable.RibbonTabGroupColors[groupColor].Background);
                colorTable.RibbonTabGroupColors[groupColor].BackgroundHighlight = colorTable.RibbonTabGroupColors[groupColor].Background;
            }
            // Only the bottom background and bottom highlight of the system button are flattened;
            // its top slots are not changed here.
            colorTable.SystemButton.Default.BottomBackground = FlattenGradient(colorTable.SystemButton.Default.BottomBackground);
            colorTable.SystemButton.Default.BottomHighlight = colorTable.SystemButton.Default.BottomBackground;
            colorTable.SystemButton.MouseOver.BottomBackground = FlattenGradient(colorTable.SystemButton.MouseOver.BottomBackground);
            colorTable.SystemButton.MouseOver.BottomHighlight = colorTable.SystemButton.MouseOver.BottomBackground;
            colorTable.SystemButton.Pressed.BottomBackground = FlattenGradient(colorTable.SystemButton.Pressed.BottomBackground);
            colorTable.SystemButton.Pressed.BottomHighlight = colorTable.SystemButton.Pressed.BottomBackground;
            // Sets the tab control's default bottom and top slots again; since that gradient is
            // already flat, the colors stay the same.
            colorTable.TabControl.Default.BottomBackground = FlattenGradient(colorTable.TabControl.Default.BottomBackground);
            colorTable.TabControl.Default.TopBackground = colorTable.TabControl.Default.BottomBackground;
            colorTable.TabControl.MouseOver.BottomBackground = FlattenGradient(colorTable.TabControl.MouseOver.BottomBackground);
            colorTable.TabControl.MouseOver.TopBackground = colorTable.TabControl.MouseOver.BottomBackground;
            colorTable.TabControl.Selected.BottomBackground = FlattenGradient(colorTable.TabControl.Selected.BottomBackground);
            colorTable.TabControl.Selected.TopBackground = colorTable.TabControl.Selected.BottomBackground;
            // The tab strip and tab panel backgrounds are flattened separately, so each keeps its
            // own start color.
            colorTable.TabControl.TabBackground = FlattenGradient(colorTable.TabControl.TabBackground);
            colorTable.TabControl.TabPanelBackground = FlattenGradient(colorTable.TabControl.TabPanelBackground);
            // Each combo box state keeps the start color of its expand button gradient.
            colorTable.ComboBox.Default.ExpandBackground = FlattenGradient(colorTable.ComboBox.Default.ExpandBackground);
            colorTable.ComboBox.DefaultStandalone.ExpandBackground = FlattenGradient(colorTable.ComboBox.DefaultStandalone.ExpandBackground);
            colorTable.ComboBox.DroppedDown.ExpandBackground = FlattenGradient(colorTable.ComboBox.DroppedDown.ExpandBackground);
            colorTable.ComboBox.MouseOver.ExpandBackground = FlattenGradient(colorTable.ComboBox.MouseOver.ExpandBackground);
            // Row and selector gradients for the data grid are flattened slot by slot; none are
            // copied between states, so each state keeps its own color.
            colorTable.DataGridView.RowMouseOverBackground = FlattenGradient(colorTable.DataGridView.RowMouseOverBackground);
            colorTable.DataGridView.RowNormalBackground = FlattenGradient(colorTable.DataGridView.RowNormalBackground);
            colorTable.DataGridView.RowPressedBackground = FlattenGradient(colorTable.DataGridView.RowPressedBackground);
            colorTable.DataGridView.RowSelectedBackground = FlattenGradient(colorTable.DataGridView.RowSelectedBackground);
            colorTable.DataGridView.RowSelectedMouseOverBackground = FlattenGradient(colorTable.DataGridView.RowSelectedMouseOverBackground);
            colorTable.DataGridView.SelectorBackground = FlattenGradient(colorTable.DataGridView.SelectorBackground);
            colorTable.DataGridView.SelectorMouseOverBackground = FlattenGradient(colorTable.DataGridView.SelectorMouseOverBackground);
            colorTable.DataGridView.SelectorSign = FlattenGradient(colorTable.DataGridView.SelectorSign);
            colorTable.DataGridView.SelectorBackground = FlattenGradient(colorTable.DataGridView.SelectorBackground);
            colorTable.DataGridView.SelectorMouseOverBackground = FlattenGradient(colorTable.DataGridView.SelectorMouseOverBackground);
            // Reusing the flat bottom gradient for the top gives the toolbar one solid color, the
            // start of its old bottom gradient.
            colorTable.Bar.ToolbarBottomBackground = FlattenGradient(colorTable.Bar.ToolbarBottomBackground);
            colorTable.Bar.ToolbarTopBackground = colorTable.Bar.ToolbarBottomBackground;
        }
    }
}
