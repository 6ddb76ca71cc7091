/*
 * Drives FormVideoEngineProcess inside the test process. Each test builds the form from the
 * arguments url, user, licence and monitor. The url carries a fresh GUID, so LogText can find this
 * test's section among the log files in the temp VideoEngine.Process folder. Send delivers an XML
 * message by packing it into a COPYDATASTRUCT and calling Form.WndProc through reflection. It
 * returns the Result the form set: 0 when handled, and 1 for malformed XML, an unknown root or a
 * command that failed. Private fields such as _frmWatermark and _bisClientProcess are read through
 * reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ixdalin.VideoEngine.Process;
using Ixdalin.VideoEngine.VieIpc;
using Xunit;

namespace Ixdalin.Tests
{
	/// <summary>
	/// 005 VideoEngine.Process in-process: start, WM_COPYDATA messages (sent to WndProc with a real COPYDATASTRUCT,
	/// since they cannot cross processes under Mono) and closing with the BIS client. No licence here passes the
	/// check, so the page object stays unset.
	/// </summary>
	public class ProcessTests
	{
		const string csLicence = "QUJDREVGR0g=";
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own url and its own
		/// log section.
		/// </summary>
		readonly string _sUrl = "http://127.0.0.1:1/vie?test=" + Guid.NewGuid().ToString("N");

		/// <summary>The log from this test's start on (empty when it never started).</summary>
		string LogText()
		{
			// The text runs from the first "Log of" line for this url to the end of the joined
			// files.
			string log = string.Join("\n", Array.ConvertAll(Directory.GetFiles(Path.Combine(Path.GetTempPath(), "VideoEngine.Process")), File.ReadAllText));
			int start = log.IndexOf("Log of " + _sUrl);
			return start < 0 ? "" : log.Substring(start);
		}

		static int Send(Form form, string xml)
		{
			IntPtr data = Marshal.StringToHGlobalUni(xml);
			// cbData counts bytes: two per UTF-16 character plus the terminator, so "<Unknown/>"
			// (10 characters) gives 22.
			Win32.CopyDataStruct cds = new Win32.CopyDataStruct { cbData = (xml.Length + 1) * 2, lpData = data };
			IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(cds));
			try
			{
				// lParam must point to the structure, so the structure is copied into freshly
				// allocated memory; false because that memory holds no old structure to free.
				Marshal.StructureToPtr(cds, lParam, false);
				// WndProc takes the Message by ref, and reflection writes the updated value back
				// into args, which is where Result is read.
				object[] args = { Message.Create(form.Handle, Win32._WM_COPYDATA, IntPtr.Zero, lParam) };
				typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
				return (int)((Message)args[0]).Result;
			}
			finally
			{
				// Both blocks are freed after the call, so the form can use the data only while
				// WndProc runs.
				Marshal.FreeHGlobal(lParam);
				Marshal.FreeHGlobal(data);
			}
		}

		[Fact]
		public void StartLogsArgumentsAndPlacesWindowBottomRightBehindTheLicenceGate()
		{
			// "A#B" is logged as "A B". The window's right and bottom edges match the primary
			// screen's working area.
			using(FormVideoEngineProcess form = new FormVideoEngineProcess(new[] { _sUrl, "A#B", csLicence, "1" }))
			{
				string log = LogText();
				Assert.Contains("Log of " + _sUrl, log);
				Assert.Contains("BIS user:\tA B", log);
				Assert.Contains("Target monitor:\t1", log);
				Assert.Contains("<Exception Type=\"System.Security.Cryptography.CryptographicException\">", log);
				Assert.Equal("Vie Process", form.Text);
				Assert.Equal(Screen.PrimaryScreen.WorkingArea.Right, form.Bounds.Right);
				Assert.Equal(Screen.PrimaryScreen.WorkingArea.Bottom, form.Bounds.Bottom);
			}
		}

		[Fact]
		public void NonNumericMonitorIsLoggedAndTheWindowStillOpensAndAnswers()
		{
			// The FormatException from "left" goes to the log file and to the Application event
			// log; the form still answers 1 for an unknown root.
			using(FormVideoEngineProcess form = new FormVideoEngineProcess(new[] { _sUrl, "user", csLicence, "left" }))
			{
				Assert.Equal("Vie Process", form.Text);
				Assert.Contains("<Exception Type=\"System.FormatException\">", LogText());
				EventLog eventLog = new EventLog("Application");
				Assert.Contains("System.FormatException", eventLog.Entries[eventLog.Entries.Count - 1].Message);
				Assert.Equal(1, Send(form, "<Unknown/>"));
			}
		}

		[Fact]
		public void BringToFrontAndWatermarkMessages()
		{
			using(FormVideoEngineProcess form = new FormVideoEngineProcess(new[] { _sUrl, "user", csLicence, "1" }))
			{
				form.Show();
				Form watermark = (Form)typeof(FormVideoEngineProcess).GetField("_frmWatermark", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
				Assert.Equal(0, Send(form, "<BringToFront/>"));
				Assert.Equal(0, Send(form, "<WatermarkSetEx><WatermarkText>Operator 7</WatermarkText></WatermarkSetEx>"));
				Assert.True(watermark.Visible);
				Assert.Equal("Operator 7", typeof(FormWatermark).GetProperty("WatermarkText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(watermark));
				// An empty watermark text hides the watermark form.
				Assert.Equal(0, Send(form, "<WatermarkSetEx><WatermarkText></WatermarkText></WatermarkSetEx>"));
				Assert.False(watermark.Visible);
				form.Close();
			}
		}

		[Fact]
		public void PageMessagesWithoutThePageObjectAnswerTheirCodesAndLogTheError()
		{
			string command = "<BeforeExecuteCommand><Command><OpcServerClass>Opc.A</OpcServerClass><TargetURL>http://x/</TargetURL>" +
				"<CommandID>42</CommandID><IsSentByOperator>true</IsSentByOperator></Command></BeforeExecuteCommand>";
			// Renaming the root to Commands checks the mapping: CommandID becomes the string
			// commandID, and IsSentByOperator becomes a bool.
			Commands commands = (Commands)new XmlSerializer(typeof(Commands)).Deserialize(new StringReader(command.Replace("BeforeExecuteCommand", "Commands")));
			Assert.Equal("42", commands.commands[0].commandID);
			Assert.True(commands.commands[0].isSentByOperator);
			using(FormVideoEngineProcess form = new FormVideoEngineProcess(new[] { _sUrl, "user", csLicence, "1" }))
			{
				// With no page object, BeforeExecuteCommand answers 1 and the other two answer 0,
				// yet all three log a NullReferenceException.
				Assert.Equal(1, Send(form, command));
				Assert.Equal(0, Send(form, "<DeleteMessageCommand><AlarmID>7</AlarmID></DeleteMessageCommand>"));
				Assert.Equal(0, Send(form, "<ActiveMessageChanged><AlarmID>7</AlarmID></ActiveMessageChanged>"));
				string log = LogText();
				foreach(string method in new[] { "BeforeExecuteCommand", "DeleteMessageCommand", "ActiveMessageChanged" })
				{
					Assert.Contains("Exception: FormVideoEngineProcess." + method + ". \nException Details: <Exception Type=\"System.NullReferenceException\">", log);
				}
			}
		}

		[Fact]
		public void MalformedXmlAndUnknownRootAnswerOne()
		{
			using(FormVideoEngineProcess form = new FormVideoEngineProcess(new[] { _sUrl, "user", csLicence, "1" }))
			{
				// An unclosed element fails to parse; the XmlException is logged and the answer is
				// 1.
				Assert.Equal(1, Send(form, "<BringToFront>"));
				Assert.Equal(1, Send(form, "<Unknown/>"));
				Assert.Contains("System.Xml.XmlException", LogText());
			}
		}

		[Fact]
		public void WindowClosesWhenTheBisClientExits()
		{
			// A copy of /bin/sleep named BISClient in a new temp folder gives a process that lasts
			// 30 seconds unless killed.
			string bisClient = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "BISClient");
			Directory.CreateDirectory(Path.GetDirectoryName(bisClient));
			File.Copy("/bin/sleep", bisClient);
			using(Process client = Process.Start(bisClient, "30"))
			using(FormVideoEngineProcess form = new FormVideoEngineProcess(new[] { _sUrl, "user", csLicence, "1" }))
			{
				int exitedThread = 0;
				form.Show();
				((Process)typeof(FormVideoEngineProcess).GetField("_bisClientProcess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Exited +=
					delegate { exitedThread = Thread.CurrentThread.ManagedThreadId; };
				client.Kill();
				Stopwatch watch = Stopwatch.StartNew();
				// The loop pumps messages for up to 10 seconds, because the form closes on its own
				// thread after Exited.
				while(!form.IsDisposed && watch.ElapsedMilliseconds < 10000)
				{
					Application.DoEvents();
				}
				Assert.True(form.IsDisposed);
				// Exited comes from a pool thread; the form handles it on its own thread.
				Assert.Equal(Thread.CurrentThread.ManagedThreadId, exitedThread);
			}
			Directory.Delete(Path.GetDirectoryName(bisClient), true);
		}
	}
}
