/*
 * Start launches a background thread that raises the Work event every two seconds through
 * SyncInvoke, until Stop interrupts it and waits for it to end. Adding and removing handlers is
 * locked on the instance, so subscriptions can change while the thread is running.
 */
#define TRACE
using Welderel.Async;
using System;
using System.Threading;
using System.Runtime.CompilerServices;

namespace Welderel.Async
{
	public delegate void WorkEvent(Object Sender,EventArgs e) ;

	public class Worker : SyncComponent
	{
		//------------------------------------------------------
		//------------------------------------------------------
		// Private member
		WorkEvent workDone;
		Thread workerThread;
		//------------------------------------------------------
		//------------------------------------------------------
		//add和remove會在每次+=及-=時被呼叫
		public event WorkEvent Work
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add	// 委託註冊
			{
				workDone+=value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove	// remove clients
			{
				workDone-=value;
			}
		}
		//------------------------------------------------------
		//------------------------------------------------------
		public void Start()
		{
			// Calling Start again while the thread runs does nothing, but once it has ended a new
			// thread replaces it.
			if (workerThread==null || !workerThread.IsAlive)
			{
				workerThread = new Thread(new ThreadStart(this.DummyWork));
				workerThread.Name="Worker thread";
				workerThread.IsBackground = true;
				workerThread.Start();
			}
		}

		//------------------------------------------------------
		//------------------------------------------------------
		private void OnWorkDone(EventArgs e)
		{
			if (workDone!=null)
			{
				SyncInvoke(workDone,this,e);
			}
		}
		public void DummyWork()
		{
			try
			{
				for(;;)
				{
					Thread.Sleep(2000);
					OnWorkDone(new EventArgs());
				}
			}
			catch(ThreadInterruptedException)
			{
			}
		}
		//------------------------------------------------------
		//------------------------------------------------------

		public void Stop()
		{
			if (workerThread!=null && workerThread.IsAlive)
			{
				// Interrupt makes the thread's next blocking wait, such as Thread.Sleep, throw
				// ThreadInterruptedException, which DummyWork catches to end its loop; Join then
				// waits for the thread to exit.
				workerThread.Interrupt();
				workerThread.Join();
			}
		}
	} // class Worker
}
