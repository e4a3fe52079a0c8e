/*
 * Raises an event by calling each subscriber separately: a handler whose target implements
 * ISynchronizeInvoke is queued onto that target's thread, and any other handler runs at once on
 * the calling thread.
 */
#define TRACE
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Welderel.Async
{
	public abstract class SyncComponent : Component
	{
		protected void SyncInvoke(Delegate del,object sender,EventArgs e)
		{
			if (del!=null)
			{
				object[] arguments = new object[2] { sender,e };
				Delegate [] delegates=del.GetInvocationList();
				foreach(Delegate oneDelegate in delegates)
				{
					ISynchronizeInvoke targetSync = oneDelegate.Target as ISynchronizeInvoke;
					if (targetSync==null)
						oneDelegate.DynamicInvoke(arguments);
					else
						targetSync.BeginInvoke(oneDelegate,arguments);
				}
			}
		}

		private delegate void Invoker(Delegate del,Object [] arguments);
	} // class SyncComponent
}
