/*
 * A form that shows a FileView control above two labels, with control names and captions taken
 * from StringTable.Lookup by index. Dispose releases the components container, which also frees
 * fileView1 because that control was created with it.
 */
using System.Drawing;
using System.Web;
using System.Web.Services;
using System.Windows.Forms;
using System.Drawing.Text;
using System.Data.SqlClient;
using System.ComponentModel;
using Microsoft.Win32;
using LogicNP.FileViewControl;

namespace App.Menus {
 public class FileViewForm : Form
 {
  private IContainer components = null;
  private FileView fileView1;
  private Label label1;
  private Label label2;

  public FileViewForm() {
   InitializeComponent();
  }
 
  protected override void Dispose(bool disposing) {
   if (disposing && components != null) components.Dispose();
   base.Dispose(disposing);
  }
 
  private void InitializeComponent()  {
   components = new Container();
    fileView1 = new FileView(components);
   label1 = new Label();
   label2 = new Label();
   SuspendLayout();

      fileView1.Location = new Point(12, 12);
      fileView1.Name = StringTable.Lookup(36);
      fileView1.Size = new Size(331, 200);
      fileView1.TabIndex = 0;
      fileView1.Text = StringTable.Lookup(36);
   label1.AutoSize = true;
      label1.Location  = new System.Drawing.Point(12, 237);
      label1.Name = StringTable.Lookup(55);
      label1.Size = new System.Drawing.Size(342, 13);
      label1.TabIndex = 1;
      label1.Text = StringTable.Lookup(68);
   label2.AutoSize = true;
      label2.Location = new System.Drawing.Point(12, 268);
      label2.Name = StringTable.Lookup(216);
      label2.Size = new System.Drawing.Size(104, 13);
      label2.TabIndex = 2;
      label2.Text = StringTable.Lookup(229);
   AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
   AutoScaleMode = AutoScaleMode.Font;
   ClientSize = new System.Drawing.Size(369, 290);
   Controls.Add(label2);
   Controls.Add(label1);
   Controls.Add(fileView1);
   Name  = StringTable.Lookup(276);
   Text  = StringTable.Lookup(276);
   ResumeLayout(false);
   PerformLayout();

  }
 }
}
