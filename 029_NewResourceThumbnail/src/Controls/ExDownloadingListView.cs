/*
 * Declares a ListView subclass that adds no members of its own.
 */
using System.Windows.Controls;

namespace NewResourceThumbnail.Controls
{
	internal class ExDownloadingListView : ListView
	{
	}
}
