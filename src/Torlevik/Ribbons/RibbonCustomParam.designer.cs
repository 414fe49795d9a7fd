using System;
using System.Resources;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Policy;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using App.Menus;

namespace Torlevik.Ribbons
{
    internal partial class RibbonCustomParam : TransparentBackdropForm
    {
        //la classe remplace Dispose pour nettoyer la liste des composants.
[System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    //requis par le Concepteur Windows Forms
        private IContainer components;
        private ExplorerBar explorerBar1;
        private ExplorerBarGroupItem explorerBarGroupItem1;
        private TorlevikUi.BoutonsPro.BleuPro bleuPro1;
        private TorlevikUi.BoutonsPro.ButtonXPro buttonXProSave;
        private TorlevikUi.BoutonsPro.ButtonXPro buttonXProCancel;
        //REMARQUE : la procédure suivante est requise par le Concepteur Windows Forms.
        //Elle peut être modifiée en utilisant le Concepteur Windows Forms.  
        //Ne la modifiez pas en utilisant l'éditeur de code.
[System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.explorerBar1 = new DevComponents.DotNetBar.ExplorerBar();
            this.explorerBarGroupItem1 = new DevComponents.DotNetBar.ExplorerBarGroupItem();
            this.bleuPro1 = new TorlevikUi.BoutonsPro.BleuPro();
            this.buttonXProSave = new TorlevikUi.BoutonsPro.ButtonXPro();
            this.buttonXProCancel = new TorlevikUi.BoutonsPro.ButtonXPro();
            ((System.ComponentModel.ISupportInitialize)(this.explorerBar1)).BeginInit();
            this.bleuPro1.SuspendLayout();
            this.SuspendLayout();
            //
            //explorerBar1
            //
            this.explorerBar1.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
            this.explorerBar1.AllowDrop = true;
            this.explorerBar1.BackColor = System.Drawing.Color.Transparent;
            this.explorerBar1.BackStyle.BackColor = System.Drawing.Color.Transparent;
            this.explorerBar1.BackStyle.BackColor2 = System.Drawing.Color.Transparent;
            this.explorerBar1.BackStyle.BackColorGradientAngle = 90;
            this.explorerBar1.BackStyle.Class = "";
            this.explorerBar1.BackStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.explorerBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.explorerBar1.GroupImages = null;
            this.explorerBar1.Groups.AddRange(new DevComponents.DotNetBar.BaseItem[] { this.explorerBarGroupItem1});
            this.explorerBar1.Images = null;
            this.explorerBar1.Location = new System.Drawing.Point(0, 0);
            this.explorerBar1.Name = "explorerBar1";
            this.explorerBar1.Size = new System.Drawing.Size(741, 291);
            this.explorerBar1.StockStyle = DevComponents.DotNetBar.eExplorerBarStockStyle.OfficeMobile2014;
            this.explorerBar1.TabIndex = 0;
            this.explorerBar1.Text = "explorerBar1";
            this.explorerBar1.ThemeAware = true;
            this.explorerBar1.DragDrop += new System.Windows.Forms.DragEventHandler(this.explorerBar1_DragDrop);
            this.explorerBar1.DragEnter += new System.Windows.Forms.DragEventHandler(this.explorerBar1_DragEnter);
            //
            //explorerBarGroupItem1
            //
            this.explorerBarGroupItem1.BackStyle.BackColor = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 214)), (( int ) ( (( byte ) 223)) ), (( int ) ( (( byte ) 247))));
            this.explorerBarGroupItem1.BackStyle.BorderBottom = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.explorerBarGroupItem1.BackStyle.BorderBottomWidth = 1;
            this.explorerBarGroupItem1.BackStyle.BorderColor = System.Drawing.Color.White;
            this.explorerBarGroupItem1.BackStyle.BorderLeft = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.explorerBarGroupItem1.BackStyle.BorderLeftWidth = 1;
            this.explorerBarGroupItem1.BackStyle.BorderRight = DevComponents.DotNetBar.eStyleBorderType.Solid;
            this.explorerBarGroupItem1.BackStyle.BorderRightWidth = 1;
            this.explorerBarGroupItem1.BackStyle.Class = "";
            this.explorerBarGroupItem1.BackStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.explorerBarGroupItem1.Cursor = System.Windows.Forms.Cursors.Default;
            this.explorerBarGroupItem1.ExpandBorderColor = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 174)), (( int ) ( (( byte ) 182)) ), (( int ) ( (( byte ) 216))));
            this.explorerBarGroupItem1.Expanded = true;
            this.explorerBarGroupItem1.ExpandForeColor = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 0)), (( int ) ( (( byte ) 60)) ), (( int ) ( (( byte ) 165))));
            this.explorerBarGroupItem1.ExpandHotBorderColor = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 174)), (( int ) ( (( byte ) 182)) ), (( int ) ( (( byte ) 216))));
            this.explorerBarGroupItem1.ExpandHotForeColor = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 66)), (( int ) ( (( byte ) 142)) ), (( int ) ( (( byte ) 255))));
            this.explorerBarGroupItem1.Name = "DataFrame";
            this.explorerBarGroupItem1.Text = "Edition";
            this.explorerBarGroupItem1.TitleHotStyle.BackColor = System.Drawing.Color.White;
            this.explorerBarGroupItem1.TitleHotStyle.BackColor2 = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 199)), (( int ) ( (( byte ) 211)) ), (( int ) ( (( byte ) 247))));
            this.explorerBarGroupItem1.TitleHotStyle.Class = "";
            this.explorerBarGroupItem1.TitleHotStyle.CornerDiameter = 3;
            this.explorerBarGroupItem1.TitleHotStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.explorerBarGroupItem1.TitleHotStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Rounded;
            this.explorerBarGroupItem1.TitleHotStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Rounded;
            this.explorerBarGroupItem1.TitleHotStyle.TextColor = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 66)), (( int ) ( (( byte ) 142)) ), (( int ) ( (( byte ) 255))));
            this.explorerBarGroupItem1.TitleStyle.BackColor = System.Drawing.Color.White;
            this.explorerBarGroupItem1.TitleStyle.BackColor2 = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 199)), (( int ) ( (( byte ) 211)) ), (( int ) ( (( byte ) 247))));
            this.explorerBarGroupItem1.TitleStyle.Class = "";
            this.explorerBarGroupItem1.TitleStyle.CornerDiameter = 3;
            this.explorerBarGroupItem1.TitleStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
            this.explorerBarGroupItem1.TitleStyle.CornerTypeTopLeft = DevComponents.DotNetBar.eCornerType.Rounded;
            this.explorerBarGroupItem1.TitleStyle.CornerTypeTopRight = DevComponents.DotNetBar.eCornerType.Rounded;
            this.explorerBarGroupItem1.TitleStyle.TextColor = System.Drawing.Color.FromArgb(( int ) ( (( byte ) 33)), (( int ) ( (( byte ) 93)) ), (( int ) ( (( byte ) 198))));
            this.explorerBarGroupItem1.Click += new System.EventHandler(this.explorerBarGroupItem1_Click);
            this.explorerBarGroupItem1.SubItemsChanged += new System.ComponentModel.CollectionChangeEventHandler(this.explorerBarGroupItem1_SubItemsChanged);
            //
            //bleuPro1
            //
            this.bleuPro1.Controls.Add(this.buttonXProSave);
            this.bleuPro1.Controls.Add(this.buttonXProCancel);
            this.bleuPro1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bleuPro1.Location = new System.Drawing.Point(0, 291);
            this.bleuPro1.Name = "bleuPro1";
            this.bleuPro1.PrefUserName = null;
            this.bleuPro1.Size = new System.Drawing.Size(741, 58);
            this.bleuPro1.TabIndex = 1;
            //
            //buttonXProSave
            //
            this.buttonXProSave.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonXProSave.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 0);
            this.buttonXProSave.Image = ImageResources.saveclose32;
            this.buttonXProSave.Location = new System.Drawing.Point(409, 5);
            this.buttonXProSave.Name = "buttonXProSave";
            this.buttonXProSave.Size = new System.Drawing.Size(120, 48);
            this.buttonXProSave.SubItemsExpandWidth = 16;
            this.buttonXProSave.TabIndex = 1;
            this.buttonXProSave.Text = "OK";
            this.buttonXProSave.TextE = "&Save &and close";
            this.buttonXProSave.TextN = "&Enregistrer";
            this.buttonXProSave.Click += new System.EventHandler(this.save_Click);
            //
            //buttonXProCancel
            //
            this.buttonXProCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonXProCancel.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ( byte ) 0);
            this.buttonXProCancel.Image = ImageResources.cancelclose32;
            this.buttonXProCancel.Location = new System.Drawing.Point(246, 5);
            this.buttonXProCancel.Name = "buttonXProCancel";
            this.buttonXProCancel.Size = new System.Drawing.Size(120, 48);
            this.buttonXProCancel.SubItemsExpandWidth = 16;
            this.buttonXProCancel.TabIndex = 0;
            this.buttonXProCancel.Text = "Annuler";
            this.buttonXProCancel.TextE = "&Close without saving";
            this.buttonXProCancel.TextN = "&Fermer sans &modifier";
            this.buttonXProCancel.Click += new System.EventHandler(this.cancel_Click);
            //
            //RibbonCustomParam
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(741, 349);
            this.Controls.Add(this.explorerBar1);
            this.Controls.Add(this.bleuPro1);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(749, 383);
            this.Name = "RibbonCustomParam";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RibbonCustomParam_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RibbonCustomParam_FormClosed);
            this.Resize += new System.EventHandler(this.RibbonCustomParam_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.explorerBar1)).EndInit();
            this.bleuPro1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }

}
