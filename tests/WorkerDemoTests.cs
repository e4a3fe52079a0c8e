/*
 * Runs the demo program's non-public static Main by reflection on a thread of its own. Console
 * output goes to a StringWriter, and console input comes from a reader that returns Enter only
 * after two event lines appear. The test checks that Main ends within 30 seconds, that the output
 * begins with "Waiting..." and that it holds at least two complete event lines.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Welderel.Async.Tests
{
	public class WorkerDemoTests
	{
		const string EventLine = "Thread Worker thread executed an event";

		// Console.Out wraps the writer and locks itself while it writes.
		static string Text(StringWriter output)
		{
			lock (Console.Out)
				return output.ToString();
		}

		// Answers Enter once the output holds two event lines.
		class EnterAfterTwoEvents : TextReader
		{
			readonly StringWriter output;

			public EnterAfterTwoEvents(StringWriter output)
			{
				this.output = output;
			}

			public override int Read()
			{
				// Split gives more than two pieces only when EventLine occurs at least twice.
				WorkerTests.WaitFor(() => Text(output).Split(EventLine).Length>2);
				return '\n';
			}
		}

		[Fact]
		public void MainPrintsAnEventLineForEachEventUntilEnter()
		{
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			Console.SetIn(new EnterAfterTwoEvents(output));
			MethodInfo main = Type.GetType("BlackHole.WorkerDemo, BlackHole").GetMethod("Main",BindingFlags.NonPublic | BindingFlags.Static);
			// Main runs on a separate thread so that Join can bound the wait with a timeout.
			Thread mainThread = new Thread(() => main.Invoke(null,new object[] { new string[0] }));
			mainThread.Start();

			Assert.True(mainThread.Join(TimeSpan.FromSeconds(30)));
			Assert.StartsWith("Waiting...",Text(output));
			Assert.True(Text(output).Split(EventLine + Environment.NewLine).Length>2);
		}
	}
}
