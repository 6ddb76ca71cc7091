using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.Process
{
  //////// Designer partial generated classes ////////

  partial class FormVideoEngineProcess
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormVideoEngineProcess));
      this.webBrowserVideoEngine = new System.Windows.Forms.WebBrowser();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.debugToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.showInformationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // webBrowserVideoEngine
      // 
      this.webBrowserVideoEngine.AllowWebBrowserDrop = false;
      this.webBrowserVideoEngine.Dock = System.Windows.Forms.DockStyle.Fill;
      this.webBrowserVideoEngine.IsWebBrowserContextMenuEnabled = false;
      this.webBrowserVideoEngine.Location = new System.Drawing.Point(0, 24);
      this.webBrowserVideoEngine.MinimumSize = new System.Drawing.Size(20, 20);
      this.webBrowserVideoEngine.Name = "webBrowserVideoEngine";
      this.webBrowserVideoEngine.ScriptErrorsSuppressed = true;
      this.webBrowserVideoEngine.Size = new System.Drawing.Size(706, 427);
      this.webBrowserVideoEngine.TabIndex = 1;
      this.webBrowserVideoEngine.Navigated += new WebBrowserNavigatedEventHandler(this.webBrowserVideoEngine_Navigated);
      // 
      // menuStrip1
      // 
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.debugToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(706, 24);
      this.menuStrip1.TabIndex = 2;
      this.menuStrip1.Text = "menuStrip1";
      // 
      // debugToolStripMenuItem
      // 
      this.debugToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.showInformationToolStripMenuItem});
      this.debugToolStripMenuItem.Name = "debugToolStripMenuItem";
      this.debugToolStripMenuItem.Size = new System.Drawing.Size(54, 20);
      this.debugToolStripMenuItem.Text = "&Debug";
      this.debugToolStripMenuItem.DropDownOpening += new System.EventHandler(this.debugToolStripMenuItem_DropDownOpening);
      // 
      // showInformationToolStripMenuItem
      // 
      this.showInformationToolStripMenuItem.CheckOnClick = true;
      this.showInformationToolStripMenuItem.Name = "showInformationToolStripMenuItem";
      this.showInformationToolStripMenuItem.Size = new System.Drawing.Size(169, 22);
      this.showInformationToolStripMenuItem.Text = "Show &Information";
      this.showInformationToolStripMenuItem.Click += new System.EventHandler(this.showInformationToolStripMenuItem_Click);
      // 
      // FormVideoEngineProcess
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(706, 451);
      this.Controls.Add(this.webBrowserVideoEngine);
      this.Controls.Add(this.menuStrip1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MainMenuStrip = this.menuStrip1;
      this.Name = "FormVideoEngineProcess";
      this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
      this.Text = "Vie Process";
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private WebBrowser webBrowserVideoEngine;
    private MenuStrip menuStrip1;
    private ToolStripMenuItem debugToolStripMenuItem;
    private ToolStripMenuItem showInformationToolStripMenuItem;
  }
}
