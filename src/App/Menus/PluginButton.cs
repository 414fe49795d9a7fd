/*
 * A ribbon button that, when clicked, loads a plugin assembly from an in-memory byte array and
 * calls a static entry method on one of its types, passing itself as the argument. If no bytes are
 * set, it shows a fallback message instead. Load and invoke errors are shown in a stop dialog with
 * the exception message and, if present, the inner message. Its shape is switched at paint time
 * like the localized tab item.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using DevComponents.DotNetBar;
using TorlevikUi;

namespace App.Menus
{
    [DesignerCategory("")]
    internal class PluginButton : ButtonItem
    {
        #region Fields

        /// <summary>
        /// The tab that owns this button; it is collapsed after a click when the main ribbon is not
        /// expanded.
        /// </summary>
        private LocalizedTabItem parentTab;
        private bool isRounded = false;

        internal string FallbackTitle;
        internal string FallbackText;
        internal byte[] AssemblyBytes;
        internal string TypeName;
        internal MethodInfo EntryMethod;
        #endregion

        #region Constructors

        public PluginButton(LocalizedTabItem tab)
        {
            parentTab = tab;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Every click loads the assembly again from AssemblyBytes and overwrites EntryMethod.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            if (!GlobalSettings.ItemHost.MainRibbon.Expanded)
            {
                parentTab.Expanded = false;
            }

            // A null byte array means there is no plugin, so the fallback title and text are shown
            // and nothing is loaded.
            if (AssemblyBytes == null)
            {
                Localizer.ShowMessage(FallbackTitle, FallbackText);
                return;
            }
            try
            {
                Assembly _assembly = Assembly.Load(AssemblyBytes);
                // The full type name is a string table prefix plus TypeName; throwOnError is true
                // and the match is case-sensitive, so a missing type throws and is reported below.
                Type _type = _assembly.GetType(StringTable.Lookup(601014) + TypeName, true, false);
                // GetMethod returns null when no public method has that name, and the invoke step
                // is then skipped without a message.
                EntryMethod = _type.GetMethod(StringTable.Lookup(601087));
            }
            catch (Exception ex)
            {
                TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(601096), StringTable.Lookup(601143), StringTable.Lookup(601182))
                    + StringTable.Lookup(19838) + ex.Message + (ex.InnerException != null ? StringTable.Lookup(19838) + ex.InnerException.Message : ""));
                return;
            }

            if (EntryMethod != null)
            {
                try
                {
                    // The null target means the method must be static, and it must accept exactly
                    // one parameter that can receive this button.
                    EntryMethod.Invoke(null, new object[] { this });
                }
                catch (Exception ex)
                {
                    TorlevikUi.Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(601096), StringTable.Lookup(601143), StringTable.Lookup(601182))
                        + StringTable.Lookup(19838) + ex.Message + (ex.InnerException != null ? StringTable.Lookup(19838) + ex.InnerException.Message : ""));
                }
            }
        }

        /// <summary>
        /// Same shape switching as the localized tab item, with its own isRounded flag.
        /// </summary>
        public override void Paint(ItemPaintArgs p)
        {
            if (GlobalSettings.DataSourceName == StringTable.Lookup(20587) || GlobalSettings.DataSourceName == StringTable.Lookup(20598))
            {
                if (!isRounded)
                {
                    this.Shape = new RoundRectangleShapeDescriptor();
                    isRounded = true;
                }
            }
            else if (GlobalSettings.DataSourceName != StringTable.Lookup(20587) && GlobalSettings.DataSourceName != StringTable.Lookup(20598) && isRounded)
            {
                this.Shape = null;
                isRounded = false;
            }
            base.Paint(p);
        }

        #endregion
    }
}
