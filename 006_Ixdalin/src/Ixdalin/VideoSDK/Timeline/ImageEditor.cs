/*
 * Design-time editor for ImageControl.Images: it shows a modal ImageView dialog, and its
 * SelectedImage becomes the new value on OK.
 */
namespace Ixdalin.VideoSDK.Timeline
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    internal class ImageEditor : System.Drawing.Design.UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Any dialog result other than OK keeps the old value.
            object result = value;
            using (ImageView view = new ImageView())
            {
                if (view.ShowDialog() == DialogResult.OK)
                {
                    result = view.SelectedImage;
                }
            }
            return result;
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
    }
}
