using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Ixdalin.VideoSDK.Device;
using Ixdalin.VideoSDK.MediaDatabase;
using Ixdalin.VideoSDK.Timeline;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 006 Timeline: a TLPanel joined as the example joins it (lines of the simulated recorder's
	/// tracks, a playback controller), driven through its own handlers. The SDK stand-in answers
	/// searches through the synchronization context, which here is a queue the tests run.
	/// Recorder 127.0.0.1 (stubs/VideoSDK/devices.xml), track 1: recordings -2h30..now, motion
	/// -40..-35 min, contact -20..-18 min, audio -60..-30 min, motion -5h..-4h50.
	/// </summary>
	public class TimelineTests
	{
		private class QueueContext : SynchronizationContext
		{
			private readonly Queue<KeyValuePair<SendOrPostCallback, object>> m_queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

			public override void Post(SendOrPostCallback d, object state)
			{
				lock (m_queue) m_queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
			}

			public void Run()
			{
				while (true)
				{
					KeyValuePair<SendOrPostCallback, object> item;
					lock (m_queue)
					{
						if (m_queue.Count == 0) return;
						item = m_queue.Dequeue();
					}
					item.Key(item.Value);
				}
			}
		}

		private readonly QueueContext m_context = new QueueContext();
		private TLPanel m_panel;
		private PlaybackController m_controller;
		private MediaDatabase m_db;
		private DateTime m_now;

		/// <summary>
		/// Runs a test with the queue as the thread's synchronization context (only during the
		/// test: the runner's own continuations must not land in it) and a panel joined to a
		/// playback controller.
		/// </summary>
		private void Run(Action test)
		{
			SynchronizationContext old = SynchronizationContext.Current;
			bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
			WindowsFormsSynchronizationContext.AutoInstall = false;
			SynchronizationContext.SetSynchronizationContext(m_context);
			try
			{
				m_db = new DeviceConnectorClass().Connect("service:secret@127.0.0.1", "GCA.VIP.DeviceProxy").MediaDatabase;
				// The recorder's times count from when the stand-in read its file: track 1 is recorded until then.
				SearchSession tracks = m_db.CreateSearchSession(SearchTypeEnum.steTrack);
				tracks.TrackAvailable += delegate(SearchTypeEnum type, Track track, SearchSession session) { if (track.TrackID == 1) m_now = track.EndTime.UTC; };
				tracks.Start(0);
				m_context.Run();
				m_panel = new TLPanel();
				m_panel.Size = new Size(705, 200);
				m_controller = new PlaybackControllerClass();
				m_panel.PlaybackControler = m_controller;
				test();
			}
			finally
			{
				m_controller.Play(0);
				TLHopSearch.HopFilter = MarkTypes.No;
				m_panel.Dispose();
				SynchronizationContext.SetSynchronizationContext(old);
				WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
			}
		}

		private TLArea Area
		{
			get { return m_panel.Area; }
		}

		private TLLine AddLine(int track)
		{
			TLLine line = new TLLine("Track " + track);
			line.Tracks.Add(new TLTrack(m_db, track));
			m_panel.Lines.Add(line);
			return line;
		}

		private DateTime Ago(double minutes)
		{
			return m_now.AddMinutes(-minutes);
		}

		private void ShowLastHour()
		{
			m_panel.Zoom = new TimeInterval64(Ago(60), m_now);
			m_context.Run();
		}

		private void Seek(DateTime utc)
		{
			Time64 t = new Time64Class();
			t.UTC = utc;
			m_controller.Seek(t);
			m_context.Run();
		}

		private DateTime PlaybackTime
		{
			get { return m_controller.GetCurrentDisplayTime().UTC; }
		}

		private static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
		}

		private static void Mouse(Control control, string handler, MouseButtons button, int x, int y)
		{
			Call(control, handler, new MouseEventArgs(button, 1, x, y, 0));
		}

		private static Bitmap Paint(Control control)
		{
			Bitmap bitmap = new Bitmap(control.Width, control.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				Call(control, "OnPaint", new PaintEventArgs(g, control.ClientRectangle));
			}
			return bitmap;
		}

		/// <summary>
		/// A mark of the collection starts and ends within 15 s of the given times.
		/// </summary>
		private static void AssertMark(IEnumerable<IMark> marks, DateTime start, DateTime end)
		{
			Assert.Contains(marks, m => Math.Abs((m.TimeInterval.Start.UTC - start).TotalSeconds) < 15 && Math.Abs((m.TimeInterval.End.UTC - end).TotalSeconds) < 15);
		}

		private static IEnumerable<IMark> Marks(System.Collections.IEnumerable marks)
		{
			foreach (IMark m in marks) yield return m;
		}

		private static TLDatabaseReader Reader(TLLine line)
		{
			return ((TLTrack)line.Tracks[0]).DatabaseReader;
		}

		[Fact]
		public void RowsShowRecordingsAndAlarmsOfEachTrack()
		{
			Run(delegate
			{
				TLLine entrance = AddLine(1);
				AddLine(2);
				ShowLastHour();

				Assert.Equal(2, Area.Timelines.Count);
				TLDatabaseReader reader = Reader(entrance);
				AssertMark(Marks(reader.MarksMotion), Ago(40), Ago(35));
				// Contact is the 11th row of the answer: bit 2 of the second byte of each column.
				AssertMark(Marks(reader.MarksContact), Ago(20), Ago(18));
				AssertMark(Marks(reader.MarksVideoRecorded), Ago(120), m_now);
				// Nothing recorded after now: a run still open at the last column ends at the answer's end.
				Assert.Equal(m_now.AddHours(1), reader.MarksNone[reader.MarksNone.Count - 1].TimeInterval.End.UTC, TimeSpan.FromSeconds(15));

				Bitmap bitmap = Paint(Area);
				int y = Area.TimelineScale.Height + 9;
				Assert.Equal(Color.FromArgb(255, 219, 2).ToArgb(), bitmap.GetPixel(Area.toX(Ago(37)), y).ToArgb());
				Assert.Equal(Color.FromArgb(223, 0, 36).ToArgb(), bitmap.GetPixel(Area.toX(Ago(19)), y).ToArgb());
			});
		}

		[Fact]
		public void TimelineSearchCoversThreeViewsWithGranularityFromSecondsPerPixel()
		{
			Run(delegate
			{
				TLDatabaseReader reader = new TLDatabaseReader(m_db, 1);
				TimeInterval view = new TimeInterval(Ago(60), m_now);
				reader.StartTLSearch(view, null, 600);

				SearchSession session = (SearchSession)typeof(TLDatabaseReader).GetField("ssTimeline", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(reader);
				Assert.Equal(Ago(120), session.StartTimeFilter.UTC);
				Assert.Equal(m_now.AddHours(1), session.EndTimeFilter.UTC);
				Assert.Equal(5, session.TimelineGranularity);
				// The inner 80 % of the 3 h window is reused: -1h42..+42 min.
				Assert.True(reader.rangeIncluded(new TimeInterval(Ago(100), Ago(40))));
				Assert.False(reader.rangeIncluded(new TimeInterval(Ago(105), Ago(45))));

				// A new request stops the running search and starts at once; short views search by the second.
				reader.StartTLSearch(new TimeInterval(Ago(5), m_now), null, 600);
				Assert.Equal(1, session.TimelineGranularity);
				Assert.Equal(Ago(10), session.StartTimeFilter.UTC);
			});
		}

		[Fact]
		public void ARequestDuringTheAnswerWaitsUntilTheSearchReportsDone()
		{
			Run(delegate
			{
				TLDatabaseReader reader = new TLDatabaseReader(m_db, 1);
				SearchSession session = (SearchSession)typeof(TLDatabaseReader).GetField("ssTimeline", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(reader);
				Delegate progress = (Delegate)typeof(SearchSession).GetField("Progress", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(session);
				DateTime? startAtHalf = null;
				session.TimelineAvailable += delegate
				{
					if (startAtHalf != null) return;
					// A new view while the answer comes in, then the recorder reports the search half done.
					reader.StartTLSearch(new TimeInterval(Ago(5), m_now), null, 600);
					progress.DynamicInvoke(50, session);
					startAtHalf = session.StartTimeFilter.UTC;
				};
				reader.StartTLSearch(new TimeInterval(Ago(60), m_now), null, 600);
				m_context.Run();

				Assert.Equal(Ago(120), startAtHalf);
				Assert.Equal(Ago(10), session.StartTimeFilter.UTC);
			});
		}

		[Fact]
		public void ZoomAndScrollThroughRulerAndScrollbar()
		{
			Run(delegate
			{
				for (int i = 1; i <= 12; i++) AddLine(i % 2 + 1);
				ShowLastHour();

				m_panel.ZoomIn();
				Assert.Equal(Ago(45), m_panel.Zoom.Start.UTC);
				Assert.Equal(Ago(15), m_panel.Zoom.End.UTC);
				m_panel.ZoomOut();
				Assert.Equal(Ago(60), m_panel.Zoom.Start.UTC);

				// Dragging the ruler 60 px to the right shows earlier times: 60 px of 6 s.
				TLScale scale = Area.TimelineScale;
				Assert.Equal(600, scale.Width);
				Mouse(scale, "OnMouseDown", MouseButtons.Left, 300, 5);
				Mouse(scale, "OnMouseMove", MouseButtons.Left, 360, 5);
				Mouse(scale, "OnMouseUp", MouseButtons.Left, 360, 5);
				Assert.Equal(Ago(66), m_panel.Zoom.Start.UTC);

				// The scrollbar's down button moves the rows up by one.
				TLVScrollbar scrollbar = Area.TimelineScrollbar;
				Assert.Equal(11, scrollbar.Maximum);
				Mouse(scrollbar, "OnMouseDown", MouseButtons.Left, 2, scrollbar.Height - 2);
				Assert.Equal(1, scrollbar.Value);
				Paint(Area);
				Assert.Equal(scale.Height, Area.Timelines[1].m_top);
			});
		}

		[Fact]
		public void DraggingSelectsATimeRangeAndItsEdgesMove()
		{
			Run(delegate
			{
				TLLine line = AddLine(1);
				ShowLastHour();
				Seek(Ago(30));
				List<ITimeInterval> raised = new List<ITimeInterval>();
				m_panel.SelectedTimeRangeChanged += delegate(ITimeInterval range) { raised.Add(range); };

				// 5 px or less is no selection.
				Mouse(Area, "OnMouseDown", MouseButtons.Left, 100, 30);
				Mouse(Area, "OnMouseMove", MouseButtons.Left, 104, 30);
				Mouse(Area, "OnMouseUp", MouseButtons.Left, 104, 30);
				Assert.Empty(raised);

				Mouse(Area, "OnMouseDown", MouseButtons.Left, 100, 30);
				Mouse(Area, "OnMouseMove", MouseButtons.Left, 200, 30);
				Mouse(Area, "OnMouseUp", MouseButtons.Left, 200, 30);
				Assert.Equal(Area.TimelineScale.toTime(100), raised[raised.Count - 1].Start.UTC);
				Assert.Equal(Area.TimelineScale.toTime(200), m_panel.SelectedTimeRange.End.UTC);
				// The recording slices inside the selection, from the hop search's buffer.
				Assert.NotEqual(0, line.SelectedSlices.Count);
				Assert.All(Marks(line.SelectedSlices), m => Assert.Equal(MarkTypes.NormalRecording, m.Type));

				// Hovering within 5 px of the end edge, a drag moves only that edge.
				Mouse(Area, "OnMouseMove", MouseButtons.None, 203, 30);
				Mouse(Area, "OnMouseDown", MouseButtons.Left, 203, 30);
				Mouse(Area, "OnMouseMove", MouseButtons.Left, 250, 30);
				Mouse(Area, "OnMouseUp", MouseButtons.Left, 250, 30);
				Assert.Equal(Area.TimelineScale.toTime(100), m_panel.SelectedTimeRange.Start.UTC);
				Assert.Equal(Area.TimelineScale.toTime(250), m_panel.SelectedTimeRange.End.UTC);

				// A plain click clears it and raises one event with start equal to end.
				Mouse(Area, "OnMouseMove", MouseButtons.None, 400, 30);
				Mouse(Area, "OnMouseDown", MouseButtons.Left, 400, 30);
				Mouse(Area, "OnMouseUp", MouseButtons.Left, 400, 30);
				Assert.Equal(raised[raised.Count - 1].Start.UTC, raised[raised.Count - 1].End.UTC);
				Assert.Equal(0, line.SelectedSlices.Count);
			});
		}

		[Fact]
		public void ClickSeeksAndScrubbingPausesThenRestoresSpeed()
		{
			Run(delegate
			{
				AddLine(1);
				ShowLastHour();
				List<DateTime> seeks = new List<DateTime>();
				m_panel.SeekPerformed += delegate(Time64 t) { seeks.Add(t.UTC); };
				// Presses within 100 ms of the one before do not seek.
				Thread.Sleep(150);

				Mouse(Area, "OnMouseDown", MouseButtons.Left, 301, 30);
				Mouse(Area, "OnMouseUp", MouseButtons.Left, 301, 30);
				// A view over 5 min seeks to whole seconds.
				DateTime expected = Area.TimelineScale.toTime(301);
				expected = expected.AddTicks(-(expected.Ticks % TimeSpan.TicksPerSecond));
				Assert.Equal(expected, PlaybackTime, TimeSpan.FromMilliseconds(50));
				Assert.Equal(expected, seeks[0]);
				Assert.Equal(expected, Area.TimelineScale.Position);

				m_controller.Play(100);
				Mouse(Area, "OnMouseDown", MouseButtons.Left, 300, 30);
				Mouse(Area, "OnMouseMove", MouseButtons.Left, 350, 30);
				Assert.Equal(0, m_controller.Rate);
				Mouse(Area, "OnMouseUp", MouseButtons.Left, 350, 30);
				Assert.Equal(100, m_controller.Rate);
			});
		}

		[Fact]
		public void WheelChangesSpeedWhilePlayingAndStepsWhilePaused()
		{
			Run(delegate
			{
				AddLine(1);
				using (Form form = new Form())
				{
					form.Controls.Add(m_panel);
					form.Show();
					ShowLastHour();
					Area.Focus();
					Application.DoEvents();
					Seek(Ago(30));

					m_controller.Play(100);
					Wheel(120);
					Assert.Equal(120, m_controller.Rate);
					m_controller.Play(16);
					Wheel(-120);
					Assert.Equal(-16, m_controller.Rate);

					m_controller.Play(0);
					DateTime before = PlaybackTime;
					Wheel(120);
					Assert.Equal(before.AddMilliseconds(40), PlaybackTime, TimeSpan.FromMilliseconds(1));
					form.Controls.Remove(m_panel);
				}
			});
		}

		/// <summary>
		/// A wheel notch as the window system delivers it, through the control's WndProc.
		/// </summary>
		private void Wheel(int delta)
		{
			Message m = Message.Create(Area.Handle, 0x020A, (IntPtr)(delta << 16), (IntPtr)((30 << 16) | 300));
			Call(Area, "WndProc", m);
		}

		[Fact]
		public void SeekPreviousAndNextMarkOfGivenTypes()
		{
			Run(delegate
			{
				TLLine line = AddLine(1);
				ShowLastHour();
				Seek(Ago(45));

				// Presses within 2 s of the control's start chain from its start time.
				Thread.Sleep(2100);
				m_panel.SeekNextMark(MarkTypes.MotionRecording);
				Assert.Equal(Ago(40), PlaybackTime, TimeSpan.FromSeconds(15));
				// Within 2 s a second press goes on from the mark found, not from the position.
				m_panel.SeekPreviousMark(MarkTypes.MotionRecording);
				Assert.Equal(Ago(300), PlaybackTime, TimeSpan.FromSeconds(15));
				// A bookmark the host adds to the line.
				line.Marks.Add(new TLMark(MarkTypes.Bookmark, new TimeInterval64(Ago(200), Ago(200)), "Host"));
				m_panel.SeekNextMark(MarkTypes.Bookmark);
				Assert.Equal(Ago(200), PlaybackTime, TimeSpan.FromSeconds(1));
			});
		}

		[Fact]
		public void HopPlaybackJumpsTheGapsToMarksOfTheFilter()
		{
			Run(delegate
			{
				AddLine(1);
				ShowLastHour();
				Seek(Ago(45));
				m_panel.HopFilter = MarkTypes.MotionRecording;
				m_context.Run();

				m_controller.Play(100);
				m_context.Run();
				Assert.Equal(Ago(40), PlaybackTime, TimeSpan.FromSeconds(15));
			});
		}

		[Fact]
		public void HopSearchRunsAgainOnlyForRealMovesAndFilterChanges()
		{
			Run(delegate
			{
				TLHopSearch hopSearch = new TLDatabaseReader(m_db, 1).HopSearch;
				hopSearch.Position = Ago(30);
				m_context.Run();
				TLMarkCollection first = hopSearch.HopBuffer;
				Assert.NotEqual(0, first.Count);

				// Under 30 s: no search.
				hopSearch.Position = Ago(30).AddSeconds(20);
				m_context.Run();
				Assert.Same(first, hopSearch.HopBuffer);
				// Inside the known events and less than a minute after the last search: none either.
				hopSearch.Position = Ago(29);
				m_context.Run();
				Assert.Same(first, hopSearch.HopBuffer);
				// A filter change searches at once.
				TLHopSearch.HopFilter = MarkTypes.MotionRecording;
				m_context.Run();
				Assert.NotSame(first, hopSearch.HopBuffer);
			});
		}

		[Fact]
		public void RightClickTellsTheMarksTextAndLineUnderThePointer()
		{
			Run(delegate
			{
				TLLine line = AddLine(1);
				ShowLastHour();
				line.Marks.Add(new TLMark(MarkTypes.Bookmark, new TimeInterval64(Ago(10), Ago(10)), "Gate opened"));
				m_panel.SelectedTimeRange = new TimeInterval64(Ago(20), Ago(5));
				List<object[]> clicks = new List<object[]>();
				m_panel.RightMouseDown += delegate(ILineCollection lines, Time64 time, MarkTypes types, string text, Point pos) { clicks.Add(new object[] { lines, time, types, text }); };

				Mouse(Area, "OnMouseDown", MouseButtons.Right, Area.toX(Ago(10)) + 2, Area.TimelineScale.Height + 5);
				Assert.Equal(MarkTypes.Bookmark | MarkTypes.Selection, clicks[0][2]);
				Assert.Equal("Gate opened", clicks[0][3]);
				Assert.Equal(Ago(10), ((Time64)clicks[0][1]).UTC);
				Assert.Same(line, ((ILineCollection)clicks[0][0])[0]);

				// Beside the bookmark: only the selection, and the time under the pointer.
				Mouse(Area, "OnMouseDown", MouseButtons.Right, Area.toX(Ago(15)), Area.TimelineScale.Height + 5);
				Assert.Equal(MarkTypes.Selection, clicks[1][2]);
				Assert.Equal("", clicks[1][3]);
				Assert.Equal(Area.TimelineScale.toTime(Area.toX(Ago(15))), ((Time64)clicks[1][1]).UTC);
			});
		}

		[Fact]
		public void EventSearchOfTheSelectionShowsProgressAndAddsMarks()
		{
			Run(delegate
			{
				TLLine line = AddLine(1);
				ShowLastHour();
				m_panel.SelectedTimeRange = new TimeInterval64(Ago(60), m_now);
				m_panel.StartSearch(MarkTypes.MotionRecording, true);
				Assert.Equal(0, Area.Timelines[0].Progress);

				m_context.Run();
				Assert.Equal(100, Area.Timelines[0].Progress);
				AssertMark(Marks(line.Marks), Ago(40), Ago(35));
				Assert.All(Marks(line.Marks), m => Assert.Equal(MarkTypes.MotionRecording, m.Type));
				Assert.DoesNotContain(Marks(line.Marks), m => m.TimeInterval.End.UTC < Ago(60));
			});
		}

		[Fact]
		public void AppearanceSettingsReachTheParts()
		{
			Run(delegate
			{
				AddLine(1);
				ShowLastHour();
				m_panel.CameraAreaWidth = 120;
				Assert.Equal(120, Area.CameraArea.Width);

				// Dragging the splitter widens the name column, unless the splitter is disabled.
				Control splitter = m_panel.Controls[1];
				Mouse(splitter, "OnMouseDown", MouseButtons.Left, 2, 10);
				Mouse(splitter, "OnMouseMove", MouseButtons.Left, 32, 10);
				Mouse(splitter, "OnMouseUp", MouseButtons.Left, 32, 10);
				Assert.Equal(150, m_panel.CameraAreaWidth);
				m_panel.EnableSplitter = false;
				Mouse(splitter, "OnMouseDown", MouseButtons.Left, 2, 10);
				Mouse(splitter, "OnMouseMove", MouseButtons.Left, 32, 10);
				Assert.Equal(150, m_panel.CameraAreaWidth);

				m_panel.TimlineItemHeight = Dimension.Big;
				m_panel.SetMarkColor(MarkTypes.MotionRecording, Color.Blue);
				Paint(Area);
				Assert.Equal(30, Area.Timelines[0].m_height);
				Bitmap bitmap = Paint(Area);
				Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(Area.toX(Ago(37)), Area.TimelineScale.Height + 15).ToArgb());
			});
		}

		[Fact]
		public void ImageControlDrawsAFrameOfAStrip()
		{
			Assembly old = TLAppearance.ResourceAssembly;
			TLAppearance.ResourceAssembly = typeof(TimelineTests).Assembly;
			try
			{
				ImageControl control = new ImageControl();
				control.Images = "strip.png";
				control.ImageCount = 2;
				control.ImageIndex = 1;
				Assert.Equal(new Size(2, 2), control.Size);
				Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), Paint(control).GetPixel(0, 0).ToArgb());
			}
			finally
			{
				TLAppearance.ResourceAssembly = old;
			}
		}
	}
}
