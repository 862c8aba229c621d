/*
 * Converts Excel-supplied key values to the types of the matching key properties, pairing them by
 * position, so keys needs at least as many items as properties. A value whose runtime type already
 * matches is returned unchanged. Empty cells become null, strings become Guid, doubles become
 * DateTime as OLE Automation dates, and other IConvertible values go through Convert.ChangeType.
 * Failed conversions raise ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Talbevia.Reports.Properties;

namespace Talbevia.Reports.Inquiry.Caching
{
	public class CoerceInquiryCacheKeys : ICoerceInquiryCacheKeys
	{
		public object[] CoerceKeys(object[] keys, IEnumerable<PropertyInfo> properties) => properties
			.Select((p, i) =>
			{
				// Nullable properties are unwrapped, so an int? key expects an int.
				var expectedPropertyType = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
				var key = keys[i];
				if (key?.GetType() != expectedPropertyType)
				{
					if (key is ExcelDna.Integration.ExcelEmpty)
					{
						return null;
					}

					if (key is string && expectedPropertyType == typeof(Guid))
					{
						if (Guid.TryParse(key as string, out var guid))
						{
							return guid;
						}

						ThrowException();
					}
					else if (key is Double && expectedPropertyType == typeof(DateTime))
					{
						try
						{
							// The double is an OLE Automation date, so a fraction of .5 gives
							// 12:00 on that day.
							return DateTime.FromOADate((double) key);
						}
						catch (ArgumentException)
						{
							ThrowException();
						}
					}
					else if (key is IConvertible)
					{
						try
						{
							return Convert.ChangeType(key, expectedPropertyType);
						}
						catch (Exception e) when (e is FormatException || e is InvalidCastException)
						{
							ThrowException();
						}
					}
				}

				// Null keys and mismatched values that are not IConvertible fall through to here
				// unchanged.
				return key;

				void ThrowException()
				{
					throw new ArgumentException(string.Format(Resources.KeyValueFormatException, key?.ToString(), p.Name, expectedPropertyType.Name));
				}
			})
			.ToArray();
	}
}
