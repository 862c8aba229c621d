/*
 * Builds, on first use, a lookup from each consolidation account code to every account that
 * carries it, by grouping the accounts held in another cache. WarmupAsync fills the dictionary
 * once under an async lock, and GetAsync warms up before each lookup. Keys and Values read the
 * same dictionary, so they need a finished warmup first.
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
	internal class AccountConsolCache : ICache<string, Data.Account[]>
	{
		private AsyncSemaphoreLocker _locker = new AsyncSemaphoreLocker();

		private bool _isDisposed;
		private ICache<string, Data.Account> _accounts;
		private Dictionary<string, Data.Account[]> _consolAccounts;
		private bool _cacheWarm;

		public AccountConsolCache(ICache<string, Data.Account> accounts)
		{
			HasSegmentedKey = true;
			_accounts = accounts;
		}

		public bool HasSegmentedKey { get; private set; }
		public bool HasSurrogate => false;
		public Service.BetweenMode BetweenMode => BetweenMode.WholeString;
		public ICollection<string> Keys => _consolAccounts.Keys;
		public ICollection<Data.Account[]> Values => _consolAccounts.Values;

		public Task<Data.Account[]> GetAsync(int id)
		{
			throw new NotImplementedException();
		}

		public async Task<Data.Account[]> GetAsync(string key)
		{
			await WarmupAsync();

			// Dashes are stripped from the requested key only while the flag stays true; warmup
			// turns it off as soon as one stored code contains a dash.
			if (HasSegmentedKey)
				key = key.Replace("-", "");

			if (_consolAccounts.TryGetValue(key, out Data.Account[] value))
				return value;

			return null;
		}

		public async Task WarmupAsync()
		{
			if (!_cacheWarm)
			{
				await _locker.LockAsync(async () =>
				{
					// Checked again after taking the lock so that callers who waited do not
					// rebuild the dictionary a second time.
					if (!_cacheWarm)
					{
						_consolAccounts = new Dictionary<string, Data.Account[]>();

						await _accounts.WarmupAsync();

						foreach (var group in _accounts.Values.Where(a => !string.IsNullOrEmpty(a.ConsolAccountCD)).GroupBy(a => a.ConsolAccountCD))
						{
							if (HasSegmentedKey && group.Key.Contains("-"))
							{
								HasSegmentedKey = false;
							}

							_consolAccounts.Add(group.Key, group.ToArray());
						}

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
