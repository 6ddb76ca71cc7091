/*
 * A borderless, topmost form kept out of the taskbar that shows playback, zoom and replay buttons
 * plus a read-only speed box, and passes each toolbar click on through its own ItemClicked event.
 * The constructor tags every button with a TimelineToolbarItem value, so subscribers identify the
 * button from e.ClickedItem.Tag. The owner drives the display through SetSpeed, EnableZoomIn and
 * EnableZoomOut.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoEngine.VSDKControls
{
    public class TimelineToolbar : Form
    {
        #region Events

        public event ToolStripItemClickedEventHandler ItemClicked;

        #endregion

        #region Construction

        public TimelineToolbar()
        {
            InitializeComponent();

            // Set tags for buttons
            btnBackFast.Tag = TimelineToolbarItem.BackFast;
            // Tags must be set after InitializeComponent, because the buttons only exist once it
            // has run.
            btnBack.Tag = TimelineToolbarItem.Back;
            btnStop.Tag = TimelineToolbarItem.Stop;
            btnPlay.Tag = TimelineToolbarItem.Play;
            btnPlayFast.Tag = TimelineToolbarItem.PlayFast;
            btnZoomIn.Tag = TimelineToolbarItem.ZoomIn;
            btnZoomOut.Tag = TimelineToolbarItem.ZoomOut;
            btnReplay.Tag = TimelineToolbarItem.Replay;

            // Shown until the first SetSpeed call replaces it.
            txtSpeed.Text = "0x";
        }

        #endregion 

        #region Methods

        internal void SetSpeed(int iRate)
        {
            // Integer division by 100 truncates toward zero: a rate of 250 shows "2x", -150 shows
            // "-1x" and 99 shows "0x".
            txtSpeed.Text = string.Format("{0}x", (iRate / 100));

            // Each fast button is disabled only once the rate reaches its limit. A rate of exactly
            // -100000000 disables BackFast, and 100000000 disables PlayFast.
            btnBackFast.Enabled = (iRate > -100000000);
            btnPlayFast.Enabled = (iRate < 100000000);
        }

        internal void EnableZoomIn(bool bEnable)
        {
            btnZoomIn.Enabled = bEnable;
        }

        internal void EnableZoomOut(bool bEnable)
        {
            btnZoomOut.Enabled = bEnable;
        }
        #endregion

        #region Event Handlers

        private void TimelineToolbar_Shown(object sender, EventArgs e)
        {
            // The height is set here, after the resource-applied layout has run.
            this.Height = 33;
        }
        private void toolStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Every item click is forwarded, including clicks on txtSpeed, whose Tag is never set
            // and stays null.
            OnItemClicked(e);
        }

        #endregion

        #region Overrides

        protected virtual void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (ItemClicked != null)
                ItemClicked(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimelineToolbar));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnBackFast = new System.Windows.Forms.ToolStripButton();
            this.btnBack = new System.Windows.Forms.ToolStripButton();
            this.btnStop = new System.Windows.Forms.ToolStripButton();
            this.btnPlay = new System.Windows.Forms.ToolStripButton();
            this.btnPlayFast = new System.Windows.Forms.ToolStripButton();
            this.txtSpeed = new System.Windows.Forms.ToolStripTextBox();
            this.separator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnZoomIn = new System.Windows.Forms.ToolStripButton();
            this.btnZoomOut = new System.Windows.Forms.ToolStripButton();
            this.separator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnReplay = new System.Windows.Forms.ToolStripButton();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanelVisible = false;
            resources.ApplyResources(this.toolStripContainer.ContentPanel, "toolStripContainer.ContentPanel");
            resources.ApplyResources(this.toolStripContainer, "toolStripContainer");
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolStrip);
            this.toolStripContainer.TopToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // toolStrip
            // 
            this.toolStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(66)))), ((int)(((byte)(69)))));
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.GripMargin = new System.Windows.Forms.Padding(0);
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnBackFast,
            this.btnBack,
            this.btnStop,
            this.btnPlay,
            this.btnPlayFast,
            this.txtSpeed,
            this.separator1,
            this.btnZoomIn,
            this.btnZoomOut,
            this.separator2,
            this.btnReplay});
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip_ItemClicked);
            // 
            // btnBackFast
            // 
            this.btnBackFast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBackFast.Image = global::Ixdalin.VideoEngine.VSDKControls.Properties.Resources.backFast;
            resources.ApplyResources(this.btnBackFast, "btnBackFast");
            this.btnBackFast.Name = "btnBackFast";
            // 
            // btnBack
            // 
            this.btnBack.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBack.Image = Ixdalin.VideoEngine.VSDKControls.Properties.Resources.back;
            resources.ApplyResources(this.btnBack, "btnBack");
            this.btnBack.Name = "btnBack";
            // 
            // btnStop
            // 
            this.btnStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStop.Image = Ixdalin.VideoEngine.VSDKControls.Properties.Resources.stop;
            resources.ApplyResources(this.btnStop, "btnStop");
            this.btnStop.Name = "btnStop";
            // 
            // btnPlay
            // 
            this.btnPlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPlay.Image = global::Ixdalin.VideoEngine.VSDKControls.Properties.Resources.play;
            resources.ApplyResources(this.btnPlay, "btnPlay");
            this.btnPlay.Name = "btnPlay";
            // 
            // btnPlayFast
            // 
            this.btnPlayFast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPlayFast.Image = global::Ixdalin.VideoEngine.VSDKControls.Properties.Resources.playFast;
            resources.ApplyResources(this.btnPlayFast, "btnPlayFast");
            this.btnPlayFast.Name = "btnPlayFast";
            // 
            // txtSpeed
            // 
            this.txtSpeed.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSpeed.Name = "txtSpeed";
            this.txtSpeed.ReadOnly = true;
            resources.ApplyResources(this.txtSpeed, "txtSpeed");
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            resources.ApplyResources(this.separator1, "separator1");
            // 
            // btnZoomIn
            // 
            this.btnZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomIn.Image = global::Ixdalin.VideoEngine.VSDKControls.Properties.Resources.zoomIn_16;
            resources.ApplyResources(this.btnZoomIn, "btnZoomIn");
            this.btnZoomIn.Name = "btnZoomIn";
            // 
            // btnZoomOut
            // 
            this.btnZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnZoomOut.Image = global::Ixdalin.VideoEngine.VSDKControls.Properties.Resources.zoomOut_16;
            resources.ApplyResources(this.btnZoomOut, "btnZoomOut");
            this.btnZoomOut.Name = "btnZoomOut";
            // 
            // separator2
            // 
            this.separator2.Name = "separator2";
            resources.ApplyResources(this.separator2, "separator2");
            // 
            // btnReplay
            // 
            this.btnReplay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnReplay.Image = Ixdalin.VideoEngine.VSDKControls.Properties.Resources.replay;
            resources.ApplyResources(this.btnReplay, "btnReplay");
            this.btnReplay.Name = "btnReplay";
            // 
            // TimelineToolbar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(66)))), ((int)(((byte)(69)))));
            this.Controls.Add(this.toolStripContainer);
            this.ForeColor = System.Drawing.Color.White;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TimelineToolbar";
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.TimelineToolbar_Shown);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);

        }
        #region Controls

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.ToolStripButton btnBack;
        private System.Windows.Forms.ToolStripButton btnStop;
        private System.Windows.Forms.ToolStripButton btnPlay;
        private System.Windows.Forms.ToolStripButton btnPlayFast;
        private System.Windows.Forms.ToolStripSeparator separator1;
        private System.Windows.Forms.ToolStripButton btnZoomIn;
        private System.Windows.Forms.ToolStripButton btnZoomOut;
        private System.Windows.Forms.ToolStripButton btnBackFast;
        private System.Windows.Forms.ToolStripTextBox txtSpeed;
        private System.Windows.Forms.ToolStripSeparator separator2;
        private System.Windows.Forms.ToolStripButton btnReplay;
        #endregion
        #endregion
    }
}
