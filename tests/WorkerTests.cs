/*
 * Tests Worker: its Work event is raised on the thread named "Worker thread" until Stop, and
 * removed handlers are not called again. Stop before Start and Start with no subscriber throw
 * nothing. A handler whose target implements ISynchronizeInvoke is called through that target's
 * BeginInvoke on its own thread, while other handlers run directly on the worker thread. WaitFor
 * polls a condition every 50 ms for up to 20 seconds.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Welderel.Async.Tests
{
	public class WorkerTests
	{
		internal static bool WaitFor(Func<bool> condition)
		{
			DateTime deadline = DateTime.UtcNow.AddSeconds(20);
			while (!condition() && DateTime.UtcNow<deadline)
				Thread.Sleep(50);
			// The condition is checked once more after the loop, so one that turns true right at
			// the deadline still counts.
			return condition();
		}

		[Fact]
		public void WorkIsRaisedOnWorkerThreadUntilStoppedOrRemoved()
		{
			ConcurrentQueue<string> names = new ConcurrentQueue<string>();
			int other = 0;
			WorkEvent handler = (sender,e) => names.Enqueue(Thread.CurrentThread.Name);
			Worker worker = new Worker();
			worker.Work += handler;
			worker.Start();
			worker.Start();	// a second Start while running starts no second thread
			Assert.True(WaitFor(() => names.Count>0));
			worker.Stop();
			int seen = names.Count;
			// If the count is unchanged after 2.5 seconds of quiet, no events were raised after
			// Stop.
			Thread.Sleep(2500);
			Assert.Equal(seen,names.Count);
			Assert.All(names,name => Assert.Equal("Worker thread",name));

			worker.Work -= handler;
			worker.Work += (sender,e) => Interlocked.Increment(ref other);
			worker.Start();
			Assert.True(WaitFor(() => Volatile.Read(ref other)>0));
			worker.Stop();
			// An unchanged count shows that the removed handler was not called after the restart.
			Assert.Equal(seen,names.Count);
		}

		[Fact]
		public void StopBeforeStartAndStartWithoutSubscriberThrowNothing()
		{
			new Worker().Stop();
			Worker worker = new Worker();
			worker.Start();
			Thread.Sleep(2500);
			worker.Stop();
		}

		// Queues each call to a thread of its own, as a form does.
		class Marshaller : ISynchronizeInvoke
		{
			readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
			public readonly ConcurrentQueue<string> Names = new ConcurrentQueue<string>();

			public Marshaller()
			{
				// One background thread takes queued calls in order, so every marshalled handler
				// runs on "Marshal thread", and the thread does not keep the test process alive.
				Thread thread = new Thread(() => { foreach (Action call in queue.GetConsumingEnumerable()) call(); });
				thread.Name = "Marshal thread";
				thread.IsBackground = true;
				thread.Start();
			}

			public void OnWork(object sender,EventArgs e)
			{
				Names.Enqueue(Thread.CurrentThread.Name);
			}

			public IAsyncResult BeginInvoke(Delegate method,object[] args)
			{
				queue.Add(() => method.DynamicInvoke(args));
				// An already completed task serves as the IAsyncResult, since nothing here waits
				// on it.
				return Task.CompletedTask;
			}

			/// <summary>
			/// Always true, so Worker never calls this target directly.
			/// </summary>
			public bool InvokeRequired => true;
			public object EndInvoke(IAsyncResult result) => throw new NotSupportedException();
			public object Invoke(Delegate method,object[] args) => throw new NotSupportedException();
		}

		[Fact]
		public void SynchronizeInvokeTargetIsCalledThroughBeginInvokeOthersDirectly()
		{
			Marshaller marshaller = new Marshaller();
			ConcurrentQueue<string> plain = new ConcurrentQueue<string>();
			Worker worker = new Worker();
			worker.Work += marshaller.OnWork;
			worker.Work += (sender,e) => plain.Enqueue(Thread.CurrentThread.Name);
			worker.Start();
			Assert.True(WaitFor(() => marshaller.Names.Count>0 && plain.Count>0));
			worker.Stop();
			Assert.All(marshaller.Names,name => Assert.Equal("Marshal thread",name));
			Assert.All(plain,name => Assert.Equal("Worker thread",name));
		}
	}
}
