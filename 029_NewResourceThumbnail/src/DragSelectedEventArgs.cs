/*
 * Event arguments carrying a selection list that is set only in the constructor; a null list
 * throws ArgumentNullException, while an empty one is accepted.
 */
using System;
using System.Collections;

namespace NewResourceThumbnail
{
	public class DragSelectedEventArgs : EventArgs
	{
		public IList Selection
		{
			get;
			private set;
		}

		public DragSelectedEventArgs(IList selection)
		{
			if (selection == null)
			{
				throw new ArgumentNullException("selection");
			}
			Selection = selection;
		}
	}
}
