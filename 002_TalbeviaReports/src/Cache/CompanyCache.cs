/*
 * Groups branches from another cache by company code, with trailing spaces removed, and returns
 * the branch array for a company. WarmupAsync builds the dictionary once under an async lock, and
 * GetAsync warms up before each lookup. Keys and Values need a finished warmup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Talbevia.Reports.Data;
using Talbevia.Reports.Service;
using Talbevia.Reports.Core.Concurrency;

namespace Talbevia.Reports.Cache
{
	internal class CompanyCache : ICache<string, Branch[]>
	{
		private AsyncSemaphoreLocker _locker = new AsyncSemaphoreLocker();

		private bool _isDisposed;
		private ICache<string, Branch> _branches;
		private Dictionary<string, Branch[]> _branchesByCompany;
		private bool _cacheWarm;

		public CompanyCache(ICache<string, Branch> branches)
		{
			// Nothing sets this to true later, so GetAsync passes keys through unchanged.
			HasSegmentedKey = false;
			_branches = branches;
		}

		public bool HasSegmentedKey { get; private set; }
		public bool HasSurrogate => false;
		public Service.BetweenMode BetweenMode => BetweenMode.WholeString;
		public ICollection<string> Keys => _branchesByCompany.Keys;
		public ICollection<Branch[]> Values => _branchesByCompany.Values;

		public Task<Branch[]> GetAsync(int id)
		{
			throw new NotImplementedException();
		}

		public async Task<Branch[]> GetAsync(string key)
		{
			await WarmupAsync();

			if (HasSegmentedKey)
				key = key.Replace("-", "");

			if (_branchesByCompany.TryGetValue(key, out Branch[] value))
				return value;

			return null;
		}

		public async Task WarmupAsync()
		{
			if (!_cacheWarm)
			{
				await _locker.LockAsync(async () =>
				{
					// Checked again under the lock so that only the first caller builds the
					// dictionary.
					if (!_cacheWarm)
					{
						_branchesByCompany = new Dictionary<string, Branch[]>();

						await _branches.WarmupAsync();

						// Codes that differ only in trailing spaces share one entry, so lookups
						// must pass the trimmed code.
						foreach (var group in _branches.Values.GroupBy(b => b.Company.TrimEnd()))
							_branchesByCompany.Add(group.Key, group.ToArray());

						_cacheWarm = true;
					}
				});
			}
		}

		#region IDisposable

		public void Dispose()
		{
			if (_isDisposed)
				return;

			_locker.Dispose();
			_isDisposed = true;

			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
