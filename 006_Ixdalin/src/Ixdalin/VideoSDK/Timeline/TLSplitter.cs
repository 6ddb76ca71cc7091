/*
 * Draws a thin vertical splitter panel whose colour and width follow a shared TLAppearance. The
 * constructor subscribes to the appearance's change event and fills its own TLAppearanceProvider.
 * Each change refreshes the provider and reapplies BackColor and Width, and OnPaint draws a
 * bevelled edge. Updates and painting share one lock object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ixdalin.VideoSDK.Timeline
{
    internal class TLSplitter : System.Windows.Forms.Panel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private TLAppearance m_tlAppearance;
        private TLAppearanceProvider m_tlAppearanceProvider;
        public TLAppearanceProvider TLAppearanceProvider
        {
            get
            {
                return m_tlAppearanceProvider;
            }
        }

        public TLSplitter(TLAppearance appearance)
        {
            m_tlAppearance = appearance;
            // Subscribed before the provider exists; Dispose removes this same handler, so the
            // appearance stops referencing a disposed splitter.
            m_tlAppearance.AppearanceChanged += new TLAppearance.AppearanceChangedEvent(m_tlAppearance_AppearanceChanged);
            m_tlAppearanceProvider = new TLAppearanceProvider();
            this.UpdateAppearance(appearance);

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.BackColor = this.TLAppearanceProvider.SplitterColor;
            // The control paints itself, skips background erasing and draws through an off-screen
            // buffer to reduce flicker.
            this.SetStyle(ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer, true);
            this.Width = this.TLAppearanceProvider.SplitterWidth;
            this.Cursor = Cursors.VSplit;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate with the same target and method compares equal, so this removes
                // the handler added in the constructor.
                m_tlAppearance.AppearanceChanged -= new TLAppearance.AppearanceChangedEvent(m_tlAppearance_AppearanceChanged);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
        }

        #endregion

        /// <summary>
        /// Update the appearance of the splitter
        /// </summary>
        /// <param name="appearance">Appearance to be applied</param>
        private void UpdateAppearance(TLAppearance appearance)
        {
            // Shares m_updateAppearanceLock with OnPaint, so painting and an appearance refresh on
            // another thread do not interleave.
            lock (m_updateAppearanceLock)
            {
                this.TLAppearanceProvider.UpdateApperance(m_tlAppearance);
                this.BackColor = this.TLAppearanceProvider.SplitterColor;
                this.Width = this.TLAppearanceProvider.SplitterWidth;
            }

        }

        /// <summary>
        /// Field initializers run before the constructor body, so this lock exists when the
        /// constructor's first UpdateAppearance call takes it.
        /// </summary>
        private object m_updateAppearanceLock = new object();

        private void m_tlAppearance_AppearanceChanged(TLAppearance appearance)
        {
            UpdateAppearance(appearance);
        }

        /// <summary>
        /// Handle the Paint-Event
        /// </summary>
        /// <param name="e">Contains the Graphics-Object and the ClipRectangle</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            lock (m_updateAppearanceLock)
            {
                // Splitters two pixels wide or narrower get only the BackColor fill and no bevel.
                if (this.Width > 2)
                {
                    Graphics gp = e.Graphics;
                    // The system's shared pens, which need no disposing.
                    Pen white = Pens.White;
                    Pen black = Pens.Black;
                    // The right and bottom edges are black and the left and top edges white. For
                    // example, with Width 4 and Height 100, black goes at x=3 and y=99, and white
                    // at x=0 (y 98 to 0) and y=0 (x 0 to 2).
                    gp.DrawLine(black, new Point(this.Width - 1, 0), new Point(this.Width - 1, this.Height - 1));
                    gp.DrawLine(black, new Point(this.Width - 1, this.Height - 1), new Point(0, this.Height - 1));
                    gp.DrawLine(white, new Point(0, this.Height - 1 - 1), new Point(0, 0));
                    gp.DrawLine(white, new Point(0, 0), new Point(this.Width - 1 - 1, 0));
                }
            }
            base.OnPaint(e);
        }


    }
}
