/*
 * Tracks weak references to objects that want background processing off; Value is true only while
 * the list is empty.
 */
using System;
using System.Collections.Generic;
using Talbevia.Reports.Core.Util;

namespace Talbevia.Reports.ExcelInterop.Concurrency
{
	/// <inheritdoc />
	public class IsBackgroundProcessingEnabledContext : IIsBackgroundProcessingEnabled, INotifyBackgroundProcessingDisablingWanted
	{
		readonly List<WeakReference> _stakeholdersInterestedInDisabling = new List<WeakReference>();

		/// <inheritdoc />
		public bool Value => _stakeholdersInterestedInDisabling.Count == 0;

		/// <inheritdoc />
		public void Register(object stakeholder)
		{
			_stakeholdersInterestedInDisabling.Add(new WeakReference(stakeholder));
		}

		/// <inheritdoc />
		public void Unregister(object stakeholder)
		{
			// Removes every entry for this stakeholder, duplicates included, and prunes entries
			// whose targets were collected; Value counts dead entries until some Unregister call
			// runs.
			_stakeholdersInterestedInDisabling.RemoveAll(x => x.IsAlive == false || x.Target == stakeholder);
		}
	}
}
