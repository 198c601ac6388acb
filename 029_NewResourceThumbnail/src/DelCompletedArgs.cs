/*
 * Event arguments type that carries no data beyond the EventArgs base.
 */
using System;

namespace NewResourceThumbnail
{
	public class DelCompletedArgs : EventArgs
	{
	}
}
