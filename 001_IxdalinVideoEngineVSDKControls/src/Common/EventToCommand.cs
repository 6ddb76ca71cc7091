/*
 * Setting one of these attached properties runs OnCommandChanged through the property metadata.
 * When the previous value was null, that method hooks the matching event of the element with a
 * small handler. The handler passes the element and the property to Run, which reads the command
 * set at that moment and executes it if CanExecute allows. Each event has its own property and its
 * own Get/Set pair. The pairs only read and write the value.
 */
using System.Windows;
using System.Windows.Input;

namespace Ixdalin.VideoEngine.VSDKControls.Common
{
	/// <summary>
	/// Attached properties that run a view model's command on a mouse or drag event of an
	/// element. Drag commands get the DragEventArgs as their parameter, click commands null.
	/// </summary>
	public static class EventToCommand
	{
		/// <summary>
		/// The string is the attached property's name as written in XAML, for example
		/// EventToCommand.Click on an element.
		/// </summary>
		public static readonly DependencyProperty ClickProperty = Register("Click");
		public static readonly DependencyProperty DoubleClickProperty = Register("DoubleClick");
		public static readonly DependencyProperty DragEnterProperty = Register("DragEnter");
		public static readonly DependencyProperty DragLeaveProperty = Register("DragLeave");
		public static readonly DependencyProperty DragOverProperty = Register("DragOver");
		public static readonly DependencyProperty DropProperty = Register("Drop");

		/// <summary>
		/// WPF needs these static Get/Set accessors to set the properties from XAML; SetValue is
		/// what raises OnCommandChanged.
		/// </summary>
		public static ICommand GetClick(DependencyObject d) { return (ICommand)d.GetValue(ClickProperty); }
		public static void SetClick(DependencyObject d, ICommand value) { d.SetValue(ClickProperty, value); }
		public static ICommand GetDoubleClick(DependencyObject d) { return (ICommand)d.GetValue(DoubleClickProperty); }
		public static void SetDoubleClick(DependencyObject d, ICommand value) { d.SetValue(DoubleClickProperty, value); }
		public static ICommand GetDragEnter(DependencyObject d) { return (ICommand)d.GetValue(DragEnterProperty); }
		public static void SetDragEnter(DependencyObject d, ICommand value) { d.SetValue(DragEnterProperty, value); }
		public static ICommand GetDragLeave(DependencyObject d) { return (ICommand)d.GetValue(DragLeaveProperty); }
		public static void SetDragLeave(DependencyObject d, ICommand value) { d.SetValue(DragLeaveProperty, value); }
		public static ICommand GetDragOver(DependencyObject d) { return (ICommand)d.GetValue(DragOverProperty); }
		public static void SetDragOver(DependencyObject d, ICommand value) { d.SetValue(DragOverProperty, value); }
		public static ICommand GetDrop(DependencyObject d) { return (ICommand)d.GetValue(DropProperty); }
		public static void SetDrop(DependencyObject d, ICommand value) { d.SetValue(DropProperty, value); }

		private static DependencyProperty Register(string sName)
		{
			// With null as the default, the first command set on an element arrives with OldValue
			// null, which is the only case that hooks an event.
			return DependencyProperty.RegisterAttached(sName, typeof(ICommand), typeof(EventToCommand),
				new PropertyMetadata(null, OnCommandChanged));
		}

		/// <summary>
		/// The element's event is hooked once, when its first command is set; the handler reads
		/// the command that is set at the time of the event.
		/// </summary>
		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// A target that is not a UIElement keeps the value but gets no event. Replacing one
			// command with another has a non-null OldValue and returns here, because the existing
			// handler already reads the current value through Run.
			UIElement element = d as UIElement;
			if (element == null || e.OldValue != null)
				return;

			// The lambdas capture p, so Run later reads the same property that was set here.
			DependencyProperty p = e.Property;
			// MouseLeftButtonUp fires on each release, so a double click raises Click twice as
			// well as DoubleClick once.
			if (p == ClickProperty)
				element.MouseLeftButtonUp += (s, a) => Run(element, p, null);
			else if (p == DoubleClickProperty)
				element.MouseLeftButtonDown += (s, a) => { if (a.ClickCount == 2) Run(element, p, null); };
			else if (p == DragEnterProperty)
				element.DragEnter += (s, a) => Run(element, p, a);
			else if (p == DragLeaveProperty)
				element.DragLeave += (s, a) => Run(element, p, a);
			else if (p == DragOverProperty)
				element.DragOver += (s, a) => Run(element, p, a);
			else if (p == DropProperty)
				element.Drop += (s, a) => Run(element, p, a);
		}

		private static void Run(UIElement element, DependencyProperty p, object parameter)
		{
			// The command is read at event time, so a new command needs no new hook; a null value
			// makes the event do nothing.
			ICommand command = (ICommand)element.GetValue(p);
			// CanExecute and Execute receive the same parameter: null for clicks, the
			// DragEventArgs for drag events.
			if (command != null && command.CanExecute(parameter))
				command.Execute(parameter);
		}
	}
}
