/*
 * Extension methods that raise a generic or a plain event handler from its event args, calling the
 * delegate only when one is attached.
 */
using System;
using System.Threading;

namespace NewResourceThumbnail
{
	public static class EventArgExtensions
	{
		public static void Raise<TEventArgs>(this TEventArgs e, object sender, ref EventHandler<TEventArgs> eventDelegate) where TEventArgs : EventArgs
		{
			// CompareExchange with null and null only reads the field atomically. The local copy
			// prevents a concurrent unsubscribe from nulling the handler between the check and the
			// call.
			EventHandler<TEventArgs> handler = Interlocked.CompareExchange(ref eventDelegate, null, null);
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public static void Raise(this EventArgs e, object sender, ref EventHandler eventDelegate)
		{
			EventHandler handler = Interlocked.CompareExchange(ref eventDelegate, null, null);
			if (handler != null)
			{
				handler(sender, e);
			}
		}
	}
}
