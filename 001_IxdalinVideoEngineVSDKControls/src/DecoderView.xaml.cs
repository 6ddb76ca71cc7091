/*
 * Hosts the decoder user control and creates its own DecoderViewModel as DataContext, so XAML
 * bindings resolve against it; ViewModel lets assembly code drive it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdalin.VideoEngine.VSDKControls
{
	/// <summary>
	/// Interaction logic for DecoderView.xaml
	/// </summary>
	public partial class DecoderView : UserControl
	{
		private DecoderViewModel _decoderViewModel;

		public DecoderView()
		{
			InitializeComponent();

			_decoderViewModel = new DecoderViewModel();
			this.DataContext = _decoderViewModel;
		}

		internal DecoderViewModel ViewModel
		{
			get
			{
				return _decoderViewModel;
			}
		}
	}
}
