/*
 * A group panel that times one activity from its creation until it is stopped. The user picks a
 * product, a reporting entry, a pause reason and a comment from the drop-down type button. Each
 * choice opens a modal dialog placed under the panel and updates the fields that the caption and
 * the save read. PauseClick and PauseTiming start or end pauses, whose lengths add up in
 * pauseTotal; while paused, pauseTimer refreshes the pause label. Stopping goes through
 * ConfirmStop, which saves with SaveTiming and disposes the panel, or disposes it without saving,
 * then asks GlobalSettings.ItemHost.Guard to lay out the remaining items.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using TorlevikApi;
using TorlevikUi;
using System.Data.SqlClient;

namespace App.Menus
{
    class TimerPanel: GroupPanel
    {
        // --- interne variabler ---

        string pauseReasonId;
        /// <summary>
        /// Shown when displayMode is 3 and starts from Labels.FallbackLabel in the parameterless
        /// constructor; pauseReasonId starts from Labels.OverrideLabel.
        /// </summary>
        string pauseReasonName;
        string productId;
        string productName;
        string reportingId;
        string reportingName;
        string comment;
        /// <summary>
        /// True from the start of a pause until it ends; while true, the time since pauseStart is
        /// not yet part of pauseTotal.
        /// </summary>
        bool paused;
        DateTime startTime;
        DateTime pauseStart;
        /// <summary>
        /// Chooses the caption in UpdateText: 1 shows product on reporting, 2 the comment, 3 the
        /// pause reason name; TextClick moves it through these values.
        /// </summary>
        Int32 displayMode;
        /// <summary>
        /// Holds only finished pauses; an open pause is added when it is resumed in PauseClick or
        /// when SaveTiming runs.
        /// </summary>
        TimeSpan pauseTotal;

        // --- layout ---
        ButtonX typeButton;
        /// <summary>
        /// The four sub-items of typeButton, kept so TypeButtonClick can pass them as sender and
        /// OnDisposed can detach their handlers.
        /// </summary>
        ButtonItem productItem, reportingItem, pauseReasonItem, commentItem;
        ButtonX stopButton, pauseButton;
        LabelX clockLabel, pauseLabel;
        System.Windows.Forms.Timer pauseTimer; // timer brukes til at opdatere label

        /// <summary>
        /// Spins while the timing runs and is stopped while paused.
        /// </summary>
        ProgressIndicator progress;


        /// <summary>
        /// Chains to the parameterless constructor first, so layout and defaults exist before the
        /// given ids, names and comment overwrite them; product "A" and reporting "B" give the
        /// caption "A on B".
        /// </summary>
        public TimerPanel(string vProductId, string vProductName, string vReportingId, string vReportingName, string vComment) : this()
        {
            // initialiser informationene
            productId = vProductId;
            productName = vProductName;
            reportingId = vReportingId;
            reportingName = vReportingName;
            comment = vComment;
            this.Text = vProductName + " on " + vReportingName;
        }

        /// <summary>
        /// Sets empty ids, the start time and caption mode 1, then builds and places every child
        /// control.
        /// </summary>
        public TimerPanel()
        {
            // initialiser variabler
            pauseReasonId = Labels.OverrideLabel;
            pauseReasonName = Labels.FallbackLabel;
            productId = "";
            productName = "";
            reportingId = "";
            reportingName = "";
            comment = "";
            startTime = DateTime.Now;
            displayMode = 1;

            // initialiser layout
            typeButton = new ButtonX();
            stopButton = new ButtonX();
            pauseButton = new ButtonX();
            pauseLabel = new LabelX();
            clockLabel = new LabelX();
            pauseTimer = new System.Windows.Forms.Timer();

            progress = new ProgressIndicator();

            // --- layout ---

            this.BackColor = Color.Transparent;
            this.Text = "";
            this.CanvasColor = System.Drawing.SystemColors.Control;
            this.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            this.Controls.Add(this.pauseLabel);
            this.Controls.Add(this.clockLabel);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.pauseButton);
            this.Controls.Add(this.typeButton);
            this.Controls.Add(this.progress);
            this.Size = new System.Drawing.Size(203, 53);
            this.Style.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
            this.Style.BackColorGradientAngle = 90;
            this.Style.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
            this.Style.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.Style.BorderBottomWidth = 1;
            this.Style.BorderColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBorder;
            this.Style.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.Style.BorderLeftWidth = 1;
            this.Style.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.Style.BorderRightWidth = 1;
            this.Style.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.Style.BorderTopWidth = 1;
            this.Style.CornerDiameter = 4;
            this.Style.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
            this.Style.TextAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Center;
            this.Style.TextColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
            this.Style.TextLineAlignment = DevComponents.DotNetBar.eStyleTextAlignment.Near;
            this.TabIndex = 1;
            this.BackColor = Color.Transparent;
            this.CanvasColor = System.Drawing.SystemColors.Control;
            this.ColorSchemeStyle = eDotNetBarStyle.Office2007;
            // Clicking the panel itself moves the caption to the next display mode.
            this.Click += new EventHandler(TextClick);


            // type - skifter grafikken på knappen
            this.typeButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.typeButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.typeButton.Image = ImageResources.cust16;
            this.typeButton.Location = new System.Drawing.Point(3, 5);
            this.typeButton.Name = "x";
            this.typeButton.Size = new System.Drawing.Size(34, 25);
            this.typeButton.TabIndex = 0;
            this.typeButton.Tooltip = "Selected Product";
            // The Tag records which sub-item action was used last, 1 to 4, and TypeButtonClick
            // repeats that action; it starts at 1, the product choice.
            this.typeButton.Tag = 1;
            // Each item's Tag equals i, which is the number TypeButtonClick compares against.
            for (Int32 i = 1; i <= 4; i++)
            {
                ButtonItem xbti = new ButtonItem();
                xbti.GlobalItem = false; xbti.Name = "x" + i.ToString();
                xbti.ImagePaddingHorizontal = 8;
                xbti.Tag = i;

                if (i == 1)
                {
                    xbti.Text = "Selected Product";
                    xbti.Image = ImageResources.cust16;
                    xbti.Click += new EventHandler(ProductClick);
                    productItem = xbti;
                }
                else if (i == 2)
                {
                    xbti.Text = "Reporting";
                    xbti.Image = ImageResources.process16;
                    xbti.Click += new EventHandler(ReportingClick);
                    reportingItem = xbti;
                }
                else if (i == 3)
                {
                    xbti.Text = "Break";
                    xbti.Image = ImageResources.yprest16;
                    xbti.Click += new EventHandler(PauseReasonClick);
                    pauseReasonItem = xbti;
                }
                else if (i == 4)
                {
                    xbti.Text = "Comment";
                    xbti.Image = ImageResources.commentedit16;
                    xbti.Click += new EventHandler(CommentClick);
                    commentItem = xbti;
                }
                typeButton.SubItems.Add(xbti);
            }
            this.typeButton.ShowSubItems = true;
            this.typeButton.Click += new EventHandler(TypeButtonClick);

            // knappen stop
            this.stopButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.stopButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.stopButton.Image = ImageResources.stop16;
            this.stopButton.Location = new System.Drawing.Point(41, 5);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(25, 25);
            this.stopButton.TabIndex = 3;
            this.stopButton.Tooltip = "Term";
            this.stopButton.Click += new EventHandler(StopClick);


            // knappen pause
            this.pauseButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.pauseButton.ColorTable = DevComponents.DotNetBar.eButtonColor.OrangeWithBackground;
            this.pauseButton.Image = ImageResources.pause16;
            this.pauseButton.Location = new System.Drawing.Point(70, 5);
            this.pauseButton.Name = "stopButton";
            this.pauseButton.Size = new System.Drawing.Size(25, 25);
            this.pauseButton.TabIndex = 4;
            this.pauseButton.Tooltip = "Pauses";
            this.pauseButton.Click += new EventHandler(PauseClick);

            // knapping indikering
            this.clockLabel.Location = new System.Drawing.Point(98, 3);
            this.clockLabel.Name = "clockLabel";
            this.clockLabel.Size = new System.Drawing.Size(50, 16);
            this.clockLabel.TabIndex = 5;
            // Time of day at construction, hours and minutes without padding, so 9:05 shows as
            // "9:5"; nothing in this class updates it afterward.
            this.clockLabel.Text = string.Format("{0}:{1}", System.DateTime.Now.TimeOfDay.Hours, System.DateTime.Now.TimeOfDay.Minutes);

            // label
            this.pauseLabel.Location = new System.Drawing.Point(98, 16);
            this.pauseLabel.Name = "pauseLabel";
            this.pauseLabel.Size = new System.Drawing.Size(70, 16);
            this.pauseLabel.TabIndex = 6;

            // timer - opdaterer pause label
            this.pauseTimer.Enabled = false;
            // Ticks every 15 seconds, but only while a pause is running; PauseClick and
            // PauseTiming enable it.
            this.pauseTimer.Interval = 15000;
            this.pauseTimer.Tick += new EventHandler(PauseTimerTick);

            this.progress.Active = false;
            this.progress.Color = System.Drawing.Color.DarkGray;
            this.progress.InnerCircleRadius = 8;
            this.progress.Location = new System.Drawing.Point(169, 5);
            this.progress.NumberSpoke = 24;
            this.progress.OuterCircleRadius = 9;
            this.progress.RotationSpeed = 100;
            this.progress.Size = new System.Drawing.Size(25, 25);
            this.progress.SpokeThickness = 4;
            this.progress.StylePreset = ProgressIndicator.StylePresets.IE7;
            this.progress.TabIndex = 7;
            this.progress.Visible = true;
            // The panel starts unpaused, so the spinner runs from the start.
            this.progress.Active = true;


            this.Disposed += new EventHandler(OnDisposed);
        }

        /// <summary>
        /// Detaches the handlers and disposes the pause timer; unsubscribing with a new delegate
        /// instance works because delegates compare equal when target and method match.
        /// </summary>
        void OnDisposed(object o, EventArgs e)
        {
            this.Disposed -= new EventHandler(OnDisposed);
            this.typeButton.Click -= new EventHandler(ProductClick);
            this.stopButton.Click -= new EventHandler(StopClick);
            this.pauseButton.Click -= new EventHandler(PauseClick);
            this.pauseTimer.Tick -= new EventHandler(PauseTimerTick);
            this.productItem.Click -= new EventHandler(ProductClick);
            this.reportingItem.Click -= new EventHandler(ReportingClick);
            this.pauseReasonItem.Click -= new EventHandler(PauseReasonClick);
            this.commentItem.Click -= new EventHandler(CommentClick);
            this.Click -= new EventHandler(TextClick);
            if (this.pauseTimer != null)
            {
                this.pauseTimer.Tick -= new EventHandler(PauseTimerTick);
                this.pauseTimer.Dispose();
            }
        }

        /// <summary>
        /// Repeats the last chosen sub-item action and passes that sub-item as sender, because each
        /// handler casts sender to ButtonItem to copy its Tag, Image and Tooltip; a Tag outside 1
        /// to 4 does nothing.
        /// </summary>
        void TypeButtonClick(object s, EventArgs e)
        {
            if (Convert.ToInt16(this.typeButton.Tag) == 1) { this.ProductClick(this.productItem, null); return; }
            if (Convert.ToInt16(this.typeButton.Tag) == 2) { this.ReportingClick(this.reportingItem, null); return; }
            if (Convert.ToInt16(this.typeButton.Tag) == 3) { this.PauseReasonClick(this.pauseReasonItem, null); return; }
            if (Convert.ToInt16(this.typeButton.Tag) == 4) { this.CommentClick(this.commentItem, null); return; }
        }

        /// <summary>
        /// Switches the type button to this item before the dialog opens, so a cancel leaves the
        /// button switched but the product unchanged. On OK, the id comes from column F_PRO and the
        /// trimmed name from F_NAM of the selected row, and the caption is rebuilt.
        /// </summary>
        void ProductClick(object sender, EventArgs e)
        {
            // landingsklar valgte produkt
            this.typeButton.Tag = ((ButtonItem)sender).Tag;
            this.typeButton.Image = ((ButtonItem)sender).Image;
            this.typeButton.Tooltip = ((ButtonItem)sender).Tooltip;

            ComboSelectDialog __suppliersSearchForm = new ComboSelectDialog("LandingSifSuppliedItems", productId, "Products Used");
            // Places the dialog 15 px left of the type button's screen X and 110 px below the top
            // of ItemHost; the other dialogs here use the same placement.
            __suppliersSearchForm.Location = new Point(this.PointToScreen(this.typeButton.Location).X - 15, 110 + GlobalSettings.ItemHost.Top);
            __suppliersSearchForm.ShowDialog();
            if (__suppliersSearchForm.DialogResult != DialogResult.OK) return;
            DataRowView _drv = (DataRowView)__suppliersSearchForm.ItemCombo.SelectedItem;
            productId = _drv["F_PRO"].ToString();
            productName = _drv["F_NAM"].ToString().Trim();
            this.Text = productName + " on " + reportingName;
        }
        /// <summary>
        /// Same steps as ProductClick for the reporting list; the id is read from F_PRO here too,
        /// and the caption is rebuilt on OK.
        /// </summary>
        void ReportingClick(object sender, EventArgs e)
        {
            // landingsklar reporting
            this.typeButton.Tag = ((ButtonItem)sender).Tag;
            this.typeButton.Image = ((ButtonItem)sender).Image;
            this.typeButton.Tooltip = ((ButtonItem)sender).Tooltip;

            ComboSelectDialog __suppliersSearchForm = new ComboSelectDialog("LandingSifReportings", reportingId, "Reportings Used");
            __suppliersSearchForm.Location = new Point(this.PointToScreen(this.typeButton.Location).X - 15, 110 + GlobalSettings.ItemHost.Top);
            __suppliersSearchForm.ShowDialog();
            if (__suppliersSearchForm.DialogResult != DialogResult.OK) return;
            DataRowView _drv = (DataRowView)__suppliersSearchForm.ItemCombo.SelectedItem;
            reportingId = _drv["F_PRO"].ToString();
            reportingName = _drv["F_NAM"].ToString().Trim();
            this.Text = productName + " on " + reportingName;
        }
        /// <summary>
        /// Same steps for the pause reason list, but the caption is not rebuilt here; with
        /// displayMode 3, the new name appears after the next UpdateText.
        /// </summary>
        void PauseReasonClick(object sender, EventArgs e)
        {
            // pause årsag
            this.typeButton.Tag = ((ButtonItem)sender).Tag;
            this.typeButton.Image = ((ButtonItem)sender).Image;
            this.typeButton.Tooltip = ((ButtonItem)sender).Tooltip;

            ComboSelectDialog __suppliersSearchForm = new ComboSelectDialog("LandingSifPauseReasons", pauseReasonId, "Pause Reasons Used");
            __suppliersSearchForm.Location = new Point(this.PointToScreen(this.typeButton.Location).X - 15, 110 + GlobalSettings.ItemHost.Top);
            __suppliersSearchForm.ShowDialog();
            if (__suppliersSearchForm.DialogResult != DialogResult.OK) return;
            DataRowView _drv = (DataRowView)__suppliersSearchForm.ItemCombo.SelectedItem;
            pauseReasonId = _drv["F_PRO"].ToString();
            pauseReasonName = _drv["F_NAM"].ToString().Trim();
        }
        /// <summary>
        /// Opens a prompt prefilled with the current comment and stores the trimmed text only on
        /// OK.
        /// </summary>
        void CommentClick(object sender, EventArgs e)
        {
            // ændre kommentar
            this.typeButton.Tag = ((ButtonItem)sender).Tag;
            this.typeButton.Image = ((ButtonItem)sender).Image;
            this.typeButton.Tooltip = ((ButtonItem)sender).Tooltip;

            InputPromptForm commentForm = new InputPromptForm(comment);
            commentForm.Location = new Point(this.PointToScreen(this.typeButton.Location).X - 15, 110 + GlobalSettings.ItemHost.Top);
            commentForm.ShowDialog();
            if (commentForm.DialogResult != DialogResult.OK) return;
            comment = commentForm.InputTextBox.Text.Trim();
        }

        /// <summary>
        /// Toggles between running and paused. Pausing records pauseStart and starts the label
        /// timer; resuming stops the timer, adds the pause to pauseTotal and calls ResetChildren
        /// with this panel. A pause from 10:00 to 10:12 adds 12 minutes.
        /// </summary>
        void PauseClick(object s, EventArgs e)
        {
            // pause operation

            paused = !paused;
            this.progress.Active = !paused;
            if (paused)
            {
                pauseStart = DateTime.Now;
                this.pauseLabel.Text = "Run st:";
                this.pauseTimer.Enabled = true;
            }
            else
            {
                this.pauseTimer.Enabled = false;
                pauseTotal += (DateTime.Now.Subtract(pauseStart));
                this.pauseLabel.Text = "";
                GlobalSettings.ItemHost.Guard.ResetChildren(this);
            }
        }

        /// <summary>
        /// Forces a pause from outside the panel; when already paused it returns at once, so
        /// pauseStart is not reset and the open pause keeps its full length.
        /// </summary>
        internal void PauseTiming()
        {
            // pause operation
            if (paused) return;

            paused = true;
            this.progress.Active = false;
            pauseStart = DateTime.Now;
            this.pauseLabel.Text = "Run st:";
            this.pauseTimer.Enabled = true;
        }

        /// <summary>
        /// Shows how long the current pause has lasted as unpadded hours and minutes, so 1 hour 5
        /// minutes reads "Run st:1:5".
        /// </summary>
        void PauseTimerTick(object s, EventArgs e)
        {
            TimeSpan _ts = DateTime.Now.Subtract(pauseStart);
            this.pauseLabel.Text = "Run st:" + string.Format("{0}:{1}", _ts.Hours, _ts.Minutes);
        }

        void StopClick(object s, EventArgs e)
        {
            // termin
            ConfirmStop();
        }

        /// <summary>
        /// The dialog starts with the current comment, and its text replaces the comment whatever
        /// the answer. Yes saves and removes the panel, No removes it without saving, and any other
        /// result keeps the panel; the return value tells the caller whether the panel was removed.
        /// </summary>
        internal bool ConfirmStop()
        {
            YesNoTextDialog stopDialog = new YesNoTextDialog(comment);
            stopDialog.Location = new Point(this.PointToScreen(this.stopButton.Location).X - 20, 110 + GlobalSettings.ItemHost.Top);
            stopDialog.ShowDialog();
            comment = stopDialog.InputBox.Text;

            if (stopDialog.DialogResult == DialogResult.Yes)
            {
                SaveTiming();
                // Disposing raises Disposed, so OnDisposed detaches the handlers and disposes
                // pauseTimer before the host lays out its items again.
                this.Dispose();
                GlobalSettings.ItemHost.Guard.LayoutChildItems();
                return true;
            }
            else if (stopDialog.DialogResult == DialogResult.No)
            {
                this.Dispose();
                GlobalSettings.ItemHost.Guard.LayoutChildItems();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns without saving if the pause reason, product or reporting id is blank after
        /// trimming; if no connection is made, it shows LastError and returns.
        /// </summary>
        void SaveTiming()
        {
            // gem operation
            if (pauseReasonId.Trim() == "" || productId.Trim() == "" || reportingId.Trim() == "") return;
            TorlevikSqlConnection _sqlConnection = new TorlevikSqlConnection(Labels.DefaultLabel);
            if (_sqlConnection.Connection == null) { Dialogs.Stop(_sqlConnection.LastError); return; }

            // Adds a still-open pause before the parameters are built. With 20 minutes in
            // pauseTotal and a pause open since 10:00, a save at 10:15 sends "0:35".
            if (paused) pauseTotal += (DateTime.Now.Subtract(pauseStart));
            SqlCommand _sqlCommand = new SqlCommand("ready4SavePause", _sqlConnection.Connection);
            try
            {
                // Ids go as Char(10), the end time is the moment of saving, the pause total goes
                // as unpadded "h:m" in Char(5), and the comment goes as Char(200).
                _sqlCommand.Parameters.Add("@member_id", SqlDbType.Char, 10); _sqlCommand.Parameters["@member_id"].Value = pauseReasonId;
                _sqlCommand.Parameters.Add("@product_id", SqlDbType.Char, 10); _sqlCommand.Parameters["@product_id"].Value = productId;
                _sqlCommand.Parameters.Add("@reporting_id", SqlDbType.Char, 10); _sqlCommand.Parameters["@reporting_id"].Value = reportingId;
                _sqlCommand.Parameters.Add("@act_start", SqlDbType.DateTime); _sqlCommand.Parameters["@act_start"].Value = startTime;
                _sqlCommand.Parameters.Add("@act_end", SqlDbType.DateTime); _sqlCommand.Parameters["@act_end"].Value = System.DateTime.Now;
                _sqlCommand.Parameters.Add("@act_pausetime", SqlDbType.Char, 5); _sqlCommand.Parameters["@act_pausetime"].Value = string.Format("{0}:{1}", pauseTotal.Hours, pauseTotal.Minutes);
                _sqlCommand.Parameters.Add("@opercomment", SqlDbType.Char, 200); _sqlCommand.Parameters["@opercomment"].Value = comment;
                Api.SqlExec(_sqlCommand);

                // The connection is closed only after SqlExec returns; the finally block disposes
                // only the command.
                _sqlConnection.Connection.Close();
            }
            finally
            {
                if (_sqlCommand != null) _sqlCommand.Dispose();
            }
        }

        /// <summary>
        /// Rebuilds the caption from displayMode; any value other than 1, 2 or 3 leaves the text as
        /// it is.
        /// </summary>
        void UpdateText()
        {
            // opdatere UI tekst
            if (displayMode == 1)
            {
                this.Text = productName + " on " + reportingName;
            }
            else if (displayMode == 2)
            {
                this.Text = comment;
            }
            else if (displayMode == 3)
            {
                this.Text = pauseReasonName;
            }
        }

        private void TextClick(object sender, EventArgs e)
        {
            // --- skift UI tekst display ---

            displayMode++;
            if (displayMode > 3) displayMode = 1;

            // --- bypass comment ---

            if (displayMode == 2)
            {
                // Mode 2 is skipped when the comment is empty, so from mode 1 with no comment the
                // caption goes straight to the pause reason.
                if (comment == "") displayMode = 3;
            }

            UpdateText();
        }

    }
}
