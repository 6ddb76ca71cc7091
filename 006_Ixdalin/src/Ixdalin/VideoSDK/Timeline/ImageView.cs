/*
 * Fills a list from TLAppearance.GetImageList and previews each selected entry through
 * TLAppearance.GetImage. OK and Cancel close the dialog with the matching DialogResult, and so do
 * Enter and Escape through AcceptButton and CancelButton.
 */
namespace Ixdalin.VideoSDK.Timeline
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The dialog of ImageEditor: it lists the images of the resources, shows the one picked and
    /// returns its name as SelectedImage when closed with OK.
    /// </summary>
    internal class ImageView : Form
    {
        private ListBox listImages;
        private PictureBox pictureImage;
        private Button buttonOk;
        private Button buttonCancel;

        public ImageView()
        {
            this.InitializeComponent();
            this.listImages.Items.AddRange(TLAppearance.GetImageList());
        }

        public string SelectedImage
        {
            // This is null while nothing is selected or when the item is not a string; the preview
            // then clears.
            get { return this.listImages.SelectedItem as string; }
        }

        private void InitializeComponent()
        {
            this.listImages = new ListBox();
            this.pictureImage = new PictureBox();
            this.buttonOk = new Button();
            this.buttonCancel = new Button();
            this.SuspendLayout();
            this.listImages.SetBounds(8, 8, 200, 220);
            this.listImages.SelectedIndexChanged += new EventHandler(this.listImages_SelectedIndexChanged);
            this.pictureImage.SetBounds(216, 8, 200, 220);
            this.pictureImage.SizeMode = PictureBoxSizeMode.CenterImage;
            this.buttonOk.SetBounds(260, 236, 75, 23);
            this.buttonOk.Text = "OK";
            this.buttonOk.DialogResult = DialogResult.OK;
            this.buttonCancel.SetBounds(341, 236, 75, 23);
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = this.buttonOk;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(424, 267);
            this.Controls.AddRange(new Control[] { this.listImages, this.pictureImage, this.buttonOk, this.buttonCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = "Images";
            this.ResumeLayout(false);
        }

        private void listImages_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.pictureImage.Image = this.SelectedImage == null ? null : TLAppearance.GetImage(this.SelectedImage);
        }
    }
}
