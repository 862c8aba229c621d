/*
 * Caches projects keyed by their project code without trailing whitespace and identified by
 * numeric ID, and during warmup attaches each cached project task to its owning project. Warmup
 * runs the base warmup first, then, under an async lock guarded by a flag, warms the task cache
 * and adds each task to the project found by its project ID.
 */
using System;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Talbevia.Reports.Cache;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Core.Concurrency;
using Talbevia.Reports.ExcelInterop.Connection;
using Talbevia.Reports.ExcelInterop.Refresh;

namespace Talbevia.Reports.Cache
{
	using Talbevia.Reports.Database;

	internal class ProjectCache : CacheBase<Project>, IDisposable
	{

		private bool _isDisposed;
		private readonly AsyncSemaphoreLocker _locker = new AsyncSemaphoreLocker();
		private ICache<string, ProjectTask> _projectTasks;
		private bool _tasksLinkedToProjects;


		public ProjectCache(
			AcumaticaConnection connection,
			IRefreshCancellationManager cancellationManager,
			ICache<string, ProjectTask> projectTasks,
			ICacheDatabaseUpdater cacheDatabaseUpdater,
			IConnectionDatabaseProvider connectionDatabaseProvider) : base(connection, cancellationManager, cacheDatabaseUpdater, connectionDatabaseProvider)
		{
			HasSegmentedKey = true;
			_projectTasks = projectTasks;
		}

		public override bool HasSurrogate => true;

		public override string GetKey(Project entry)
		{
			// Trailing whitespace is dropped, so "P100  " and "P100" give the same key.
			return entry.ProjectCD.TrimEnd();
		}

		public override int GetID(Project entry)
		{
			return entry.ProjectID;
		}

		public override async Task WarmupAsync()
		{
			await base.WarmupAsync();

			if (!_tasksLinkedToProjects)
			{
				await _locker.LockAsync(async () =>
				{
					// Checked again inside the lock so callers that passed the outer check while
					// another was linking skip the work once it finishes.
					if (!_tasksLinkedToProjects)
					{
						await _projectTasks.WarmupAsync();
						// Set once the tasks are loaded, so a failed task warmup is retried on a later
						// call, and the tasks are attached only once.
						_tasksLinkedToProjects = true;

						foreach (var pt in _projectTasks.Values)
						{
							var project = await GetAsync(pt.ProjectID);
							// Tasks whose project ID is not in this cache are skipped.
							project?.Tasks.Add(pt);
						}
					}
				});
			}
		}

		public override void Dispose()
		{
			base.Dispose();
			// Every call still reaches base.Dispose, and the flag keeps the locker from being
			// disposed twice.
			if (_isDisposed)
			{
				return;
			}

			_locker.Dispose();

			_isDisposed = true;
			GC.SuppressFinalize(this);
		}
	}
}
