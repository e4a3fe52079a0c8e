/*
 * Console demo that attaches a handler to a Worker's Work event, starts the worker, and stops it
 * once console input arrives.
 */
using System;
using System.Threading;
using Welderel.Async;

namespace BlackHole {
    class WorkerDemo {
        [STAThread]
        static void Main(string[] args) {
            // Named so the handler's output can show whether an event ran on this thread.
            Thread.CurrentThread.Name = "Main thread";
            Worker w = new Worker();
            w.Work += new WorkEvent(w_Work);
            w.Start();
            
            Console.WriteLine("Waiting...");
            Console.Read();

            w.Stop();
        }

        static void w_Work(object Sender, EventArgs e) {
            Console.WriteLine("Thread {0} executed an event", Thread.CurrentThread.Name);
        }

    }
}
