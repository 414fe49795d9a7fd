/*
 * A borderless, topmost white form that stays out of the taskbar and appears at its Location
 * property, because StartPosition is Manual. The attribute below ignores the string it is given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Text;
using System.ComponentModel;

namespace App.Menus
{
 internal class SplashForm : Form
 {
  private IContainer components = null;

  public SplashForm() {
   InitializeComponent();
  }

  protected override void Dispose(bool disposing) {
   if (disposing) {
    if (components != null) {
     components.Dispose();
    }
   }
   base.Dispose(disposing);
  }
 
  private void InitializeComponent() {
   this.SuspendLayout();
   AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
   AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
   BackColor = Color.White;
   ClientSize = new System.Drawing.Size(292, 266);
   FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
   Name = StringTable.Lookup(1);
   ShowIcon = false;
   ShowInTaskbar = false;
   StartPosition = FormStartPosition.Manual;
   Text = StringTable.Lookup(1);
   TopMost = true;
   ResumeLayout(false);
  }     
 }
 internal class AssemblyInfoAttribute: Attribute {

  public AssemblyInfoAttribute(string str) {}

 }
}
