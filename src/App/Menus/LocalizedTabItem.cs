/*
 * A ribbon tab item that holds French, Dutch and English captions and shows the one that matches
 * the current primary language setting. Its rounded shape is switched on or off at paint time,
 * based on the current data source name.
 */
using DevComponents.DotNetBar;
using TorlevikApi;
using System.ComponentModel;

namespace App.Menus
{
    [DesignerCategory("")]
    internal class LocalizedTabItem : RibbonTabItem
    {
        #region Fields
        public bool IsLocked = false;
        public bool IsHighlighted = false;
        /// <summary>
        /// Tracks whether this item set the rounded shape, so the shape object is created once and
        /// reset only after it was set.
        /// </summary>
        private bool isRounded = false;

        private string frenchText = "";
        private string dutchText = "";
        private string englishText = "";
        #endregion

        #region Constructors

        /// <summary>
        /// Field initializers run first, so all three captions are still empty here and Text
        /// becomes empty; the setters below do not refresh Text, so ApplyLocalizedText must be
        /// called again after the captions are assigned.
        /// </summary>
        public LocalizedTabItem()
        {
            ApplyLocalizedText();
        }

        #endregion

        #region Properties
        [Description("Text en FR")]
        [Category("Appearance")]
        [DefaultValue("")]
        public string FrenchText
        {
            get
            {
                return frenchText;
            }
            set
            {
                frenchText = value;
            }
        }

        [Description("Text en NL")]
        [Category("Appearance")]
        [DefaultValue("")]
        public string DutchText
        {
            get
            {
                return dutchText;
            }
            set
            {
                dutchText = value;
            }
        }

        [Description("Text en EN")]
        [Category("Appearance")]
        [DefaultValue("")]
        public string EnglishText
        {
            get
            {
                return englishText;
            }
            set
            {
                englishText = value;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Compares the primary language setting with three string table entries in order; a null
        /// setting or no match falls through to the French caption.
        /// </summary>
        internal void ApplyLocalizedText()
        {
            string language = GlobalSettings.PrimaryText;
            if (language != null && language == StringTable.Lookup(18200))
            {
                this.Text = DutchText;
            }
            else if (language != null && language == StringTable.Lookup(18203))
            {
                this.Text = EnglishText;
            }
            else if (language != null && language == StringTable.Lookup(302))
            {
                // For this language the French caption is passed through the translator rather
                // than using a stored caption.
                this.Text = Localizer.Translate(GlobalSettings.PrimaryText, FrenchText);
            }
            else
            {
                this.Text = FrenchText;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Sets or clears the rounded shape before the base paint runs, so the change takes effect
        /// in this same paint.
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
