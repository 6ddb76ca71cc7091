/*
 * Backs one cameo tile of a decoder view: it holds the tile's grid placement, connected camera
 * text, PTZ, sequence and connection-loss state, and turns them into colors, cursor, glyph,
 * tooltip and visibilities for binding. Owning code pushes state in through the internal setters,
 * each of which raises PropertyChanged for every derived property and re-queries the affected
 * commands. User gestures arrive as bound commands. The drag-and-drop commands parse the dragged
 * text once on enter and cache it until leave or drop, while the other commands raise internal
 * events carrying the cameo index and current sequence state.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Windows.Media;
using Ixdalin.VideoEngine.VSDKControls.Common;
using Ixdalin.VideoEngine.VSDKControls.Properties;

namespace Ixdalin.VideoEngine.VSDKControls
{
	internal class DecoderCameoViewModel : INotifyPropertyChanged
	{
		#region Fields

		/// <summary>
		/// Index of this cameo, copied into every event args so handlers know which tile acted.
		/// </summary>
		private int _iCameo;
		/// <summary>
		/// When true the tile is in drop-cursor mode: single clicks raise CameoClick and double
		/// clicks are disabled.
		/// </summary>
		private Boolean _bDropCursor;
		/// <summary>
		/// Null means no camera is connected; it selects the idle colors, collapses the disconnect
		/// button and disables DisconnectCommand.
		/// </summary>
		private String _sCameraText;
		private TristateBoolean _bSequenceRunning;
		private Boolean _bPtz;
		private Boolean _bInactive;
		/// <summary>
		/// Result of parsing the dragged data on DragEnter, reused by DragOver and passed on by
		/// Drop; null when the data could not be parsed.
		/// </summary>
		private DecoderDragDropObject _dragDrop;

		#endregion

		#region Constructor

		public DecoderCameoViewModel(int iCameo)
		{
			// Defaults place the tile in the first cell, spanning one row and one column.
			RowIndex = 0;
			ColumnIndex = 0;
			RowSpan = 1;
			ColumnSpan = 1;

			_iCameo = iCameo;

			_bDropCursor = false;
			_sCameraText = null;
			_bSequenceRunning = TristateBoolean.NotTested;
			Monitor = 1;
			_bPtz = false;
			_bInactive = false;
			_dragDrop = null;

			// The internal setters call RaiseCanExecuteChanged on these commands, so the commands
			// must exist before any setter is used.
			CameoClickCommand = new DelegateCommand(OnCameoClick, CanCameoClick);
			CameoDoubleClickCommand = new DelegateCommand(OnCameoDoubleClick, CanCameoDoubleClick);
			CameoDragEnterCommand = new DelegateCommand(OnCameoDragEnter, CanCameoDragEnter);
			CameoDragLeaveCommand = new DelegateCommand(OnCameoDragLeave, CanCameoDragLeave);
			CameoDragOverCommand = new DelegateCommand(OnCameoDragOver, CanCameoDragOver);
			CameoDropCommand = new DelegateCommand(OnCameoDrop, CanCameoDrop);
			DisconnectCommand = new DelegateCommand(OnDisconnect, CanDisconnect);
			SequenceCommand = new DelegateCommand(OnSequence, CanSequence);
		}

		#endregion

		#region Event handling

		public event PropertyChangedEventHandler PropertyChanged;

		internal event DecoderCameoEventHandler CameoClick;
		internal event DecoderCameoEventHandler CameoDoubleClick;
		internal event DecoderCameoEventHandler Disconnect;
		internal event DecoderCameoEventHandler SequenceStartStop;
		internal event DecoderCameoEventHandler Drop;

		#endregion

		#region Public properties

		public Int32 RowIndex { get; set; }
		public Int32 ColumnIndex { get; set; }
		public Int32 RowSpan { get; set; }
		public Int32 ColumnSpan { get; set; }

		public String DropCursorName
		{
			get
			{
				// Inactive wins over drop mode: a tile that lost its connection always shows the
				// plain arrow.
				if (!_bDropCursor || _bInactive)
					return "Arrow";

				return "../Resources/Decoder/drop.cur";
			}
		}

		/// <summary>
		/// The top and bottom gradient colors come from three pairs: no camera, PTZ camera and
		/// other camera. The no-camera check takes priority over PTZ.
		/// </summary>
		public String DecoderCameoColorTop
		{
			get
			{
				String sColor = "#FF";

				if (_sCameraText == null)
					sColor += "C3C3C4";
				else if (_bPtz)
					sColor += "8BB6B1";
				else
					sColor += "A2BAD2";

				return sColor;
			}
		}

		public String DecoderCameoColorBottom
		{
			get
			{
				String sColor = "#FF";

				if (_sCameraText == null)
					sColor += "A5A6A7";
				else if (_bPtz)
					sColor += "749D92";
				else
					sColor += "628CB2";

				return sColor;
			}
		}

		public String CameraText
		{
			get
			{
				// Null is kept internally as the no-camera marker but exposed as an empty string
				// for binding.
				return (_sCameraText != null) ? _sCameraText : "";
			}
			set
			{
				// Every property derived from the camera text is re-announced, and
				// DisconnectCommand is re-queried because its CanExecute reads the same field.
				_sCameraText = value;
				OnPropertyChanged("CameraText");
				OnPropertyChanged("DecoderCameoColorTop");
				OnPropertyChanged("DecoderCameoColorBottom");
				OnPropertyChanged("DisconnectVisibility");
				DisconnectCommand.RaiseCanExecuteChanged();
			}
		}

		public DelegateCommand CameoClickCommand { get; private set; }
		public DelegateCommand CameoDoubleClickCommand { get; private set; }
		public DelegateCommand CameoDragEnterCommand { get; private set; }
		public DelegateCommand CameoDragLeaveCommand { get; private set; }
		public DelegateCommand CameoDragOverCommand { get; private set; }
		public DelegateCommand CameoDropCommand { get; private set; }

		public Visibility DisconnectVisibility
		{
			get
			{
				return (_sCameraText != null) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public DelegateCommand DisconnectCommand { get; private set; }

		public GeometryGroup SequenceShapeData
		{
			get
			{
				// A new group is built on each read; for NotTested it stays empty, so nothing is
				// drawn, and the button is collapsed as well.
				GeometryGroup gShape = new GeometryGroup();

				if (_bSequenceRunning == TristateBoolean.True)
				{
					// Running shows two 4x10 bars with a 2-unit gap, a pause glyph matching the
					// pause tooltip.
					RectangleGeometry rgBar1 = new RectangleGeometry(new Rect(0, 0, 4, 10));
					RectangleGeometry rgBar2 = new RectangleGeometry(new Rect(6, 0, 4, 10));
					gShape.Children.Add(rgBar1);
					gShape.Children.Add(rgBar2);
				}
				else if (_bSequenceRunning == TristateBoolean.False)
				{
					StreamGeometry sgTriangle = new StreamGeometry();

					using (StreamGeometryContext sgc = sgTriangle.Open())
					{
						// Stopped shows a filled, closed triangle pointing to (10,5), inside the
						// same 10x10 box as the bars.
						sgc.BeginFigure(new Point(0, 0), true, true);
						sgc.LineTo(new Point(0, 10), false, false);
						sgc.LineTo(new Point(10, 5), false, false);
					}

					gShape.Children.Add(sgTriangle);
				}

				return gShape;
			}
		}

		public String SequenceTT
		{
			get
			{
				// The tooltip names the action a press would take: pause while running, resume
				// otherwise.
				return (_bSequenceRunning == TristateBoolean.True) ? Resources.resTTDecoderPauseSequence : Resources.resTTDecoderResumeSequence;
			}
		}

		public Visibility SequenceVisibility
		{
			get
			{
				return (_bSequenceRunning != TristateBoolean.NotTested) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		public DelegateCommand SequenceCommand { get; private set; }

		/// <summary>
		/// Starts at 1; only code in this assembly can change it.
		/// </summary>
		public Int32 Monitor { get; internal set; }

		public Visibility ConnectionLossVisibility
		{
			get
			{
				return (_bInactive) ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		#endregion

		#region Internal properties

		/// <summary>
		/// These write-only setters are how owning code pushes state in; each one notifies every
		/// dependent binding.
		/// </summary>
		internal Boolean DropCursor
		{
			set
			{
				_bDropCursor = value;
				OnPropertyChanged("DropCursorName");
				// Click and double-click availability both depend on drop mode, so both commands
				// are re-queried.
				CameoClickCommand.RaiseCanExecuteChanged();
				CameoDoubleClickCommand.RaiseCanExecuteChanged();
			}
		}

		internal TristateBoolean SequenceRunning
		{
			set
			{
				_bSequenceRunning = value;
				OnPropertyChanged("SequenceShapeData");
				OnPropertyChanged("SequenceTT");
				OnPropertyChanged("SequenceVisibility");
				SequenceCommand.RaiseCanExecuteChanged();
			}
		}

		internal Boolean Ptz
		{
			set
			{
				_bPtz = value;

				OnPropertyChanged("DecoderCameoColorTop");
				OnPropertyChanged("DecoderCameoColorBottom");
			}
		}

		internal Boolean Inactive
		{
			set
			{
				_bInactive = value;
				OnPropertyChanged("ConnectionLossVisibility");
				OnPropertyChanged("DropCursorName");
				// Every gesture and drag command checks !_bInactive, so each one is re-queried;
				// Disconnect and Sequence do not depend on this state.
				CameoClickCommand.RaiseCanExecuteChanged();
				CameoDoubleClickCommand.RaiseCanExecuteChanged();
				CameoDragEnterCommand.RaiseCanExecuteChanged();
				CameoDragLeaveCommand.RaiseCanExecuteChanged();
				CameoDragOverCommand.RaiseCanExecuteChanged();
				CameoDropCommand.RaiseCanExecuteChanged();
			}
		}

		#endregion

		#region CameoClick handling

		private Boolean CanCameoClick(object parameter)
		{
			return !_bInactive;
		}

		private void OnCameoClick(object parameter)
		{
			// The command stays enabled whenever the tile is active, but the event fires only in
			// drop mode; outside it a click does nothing.
			if (_bDropCursor && CameoClick != null)
			{
				CameoClick(this, new DecoderCameoEventArgs(_iCameo, _bSequenceRunning, null));
			}
		}

		#endregion

		#region CameoDoubleClick handling

		private Boolean CanCameoDoubleClick(object parameter)
		{
			// Double click is offered only outside drop mode, so it never competes with the
			// drop-mode single click.
			return !_bInactive && !_bDropCursor;
		}

		private void OnCameoDoubleClick(object parameter)
		{
			if (CameoDoubleClick != null)
			{
				CameoDoubleClick(this, new DecoderCameoEventArgs(_iCameo, _bSequenceRunning, null));
			}
		}

		#endregion

		#region CameoDragEnter handling

		private Boolean CanCameoDragEnter(object parameter)
		{
			return !_bInactive;
		}

		private void OnCameoDragEnter(object parameter)
		{
			// The parameter must be the WPF DragEventArgs passed by the event binding; any other
			// object throws InvalidCastException.
			DragEventArgs dea = (DragEventArgs)parameter;
			// Parsing happens once per drag entry. Invalid or non-text data yields null and the
			// None effect, so the cursor shows that a drop is refused.
			_dragDrop = GetDragDropObject(dea);
			dea.Effects = (_dragDrop != null) ? DragDropEffects.Copy | DragDropEffects.Link : DragDropEffects.None;
			dea.Handled = true;
		}

		#endregion

		#region CameoDragLeave hanlding

		private Boolean CanCameoDragLeave(object parameter)
		{
			return !_bInactive;
		}

		private void OnCameoDragLeave(object parameter)
		{
			DragEventArgs dea = (DragEventArgs)parameter;
			// Clearing the cache means a drop can only use data parsed since the latest enter.
			_dragDrop = null;
			dea.Handled = true;
		}

		#endregion

		#region CameoDragOver handling

		private Boolean CanCameoDragOver(object parameter)
		{
			return !_bInactive;
		}

		private void OnCameoDragOver(object parameter)
		{
			DragEventArgs dea = (DragEventArgs)parameter;
			// Reuses the cached parse result rather than re-reading the data on every mouse move.
			dea.Effects = (_dragDrop != null) ? DragDropEffects.Copy | DragDropEffects.Link : DragDropEffects.None;
			dea.Handled = true;
		}

		#endregion

		#region CameoDrop Handling

		private Boolean CanCameoDrop(object parameter)
		{
			return !_bInactive;
		}

		private void OnCameoDrop(object parameter)
		{
			DragEventArgs dea = (DragEventArgs)parameter;
			// The drop is marked handled even without listeners. The event carries the cached
			// object, which is null if the data was invalid.
			dea.Handled = true;

			if (Drop != null)
			{
				Drop(this, new DecoderCameoEventArgs(_iCameo, _bSequenceRunning, _dragDrop));
			}
		}

		#endregion

		#region Disconnect handling

		private Boolean CanDisconnect(object parameter)
		{
			return _sCameraText != null;
		}

		private void OnDisconnect(object parameter)
		{
			if (Disconnect != null)
			{
				Disconnect(this, new DecoderCameoEventArgs(_iCameo, _bSequenceRunning, null));
			}
		}

		#endregion

		#region Sequence handling

		private Boolean CanSequence(object parameter)
		{
			// NotTested means no sequence state is known, so the button is disabled as well as
			// collapsed.
			return _bSequenceRunning != TristateBoolean.NotTested;
		}

		private void OnSequence(object parameter)
		{
			if (SequenceStartStop != null)
			{
				// The args carry the current state, so handlers can tell whether to pause or to
				// resume.
				SequenceStartStop(this, new DecoderCameoEventArgs(_iCameo, _bSequenceRunning, null));
			}
		}

		#endregion

		#region Helpers

		private void OnPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private static DecoderDragDropObject GetDragDropObject(DragEventArgs e)
		{
			// Returns null when the drag holds no string or when the string fails to parse. Parse
			// exceptions are swallowed, so a bad drag just shows no drop effect.
			DecoderDragDropObject ddo = null;

			IDataObject data = e.Data;

			if (!data.GetDataPresent(typeof(String)))
				return null;

			try
			{
				ddo = new DecoderDragDropObject((String)data.GetData(typeof(String)));
			}
			catch (System.Exception)
			{
			}
			return ddo;
		}

		#endregion
	}
}
