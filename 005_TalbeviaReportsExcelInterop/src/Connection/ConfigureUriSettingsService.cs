/*
 * Uses reflection on UriParser's non-public GetSyntax method and m_Flags field to clear the bit
 * given by _uriSyntaxFlagToClear in the registered http and https parsers, which changes how later
 * Uris of those schemes are parsed in the process.
 */
using System;
using System.Reflection;

namespace Talbevia.Reports.ExcelInterop.Connection
{
	/// <inheritdoc />
	public class ConfigureUriSettingsService : IConfigureUriSettings
	{
		private const int _uriSyntaxFlagToClear = 0x1000000;

		/// <inheritdoc />
		public void Configure()
		{
			var uriGetSyntaxMethod = typeof(UriParser).GetMethod("GetSyntax", BindingFlags.Static | BindingFlags.NonPublic);
			var flagsField = typeof(UriParser).GetField("m_Flags", BindingFlags.Instance | BindingFlags.NonPublic);

			// If either private member is absent on the running framework, the method does nothing
			// and reports nothing.
			if (uriGetSyntaxMethod != null && flagsField != null)
			{
				foreach (string scheme in new string[] { "http", "https" })
				{
					if (uriGetSyntaxMethod.Invoke(null, new object[] { scheme }) is UriParser uriParser)
					{
						var uriSyntaxFlags = (int) flagsField.GetValue(uriParser);

						// Writes back only when the bit is set, so calling Configure again has no
						// further effect.
						if ((uriSyntaxFlags & _uriSyntaxFlagToClear) != 0)
						{
							flagsField.SetValue(uriParser, uriSyntaxFlags & ~_uriSyntaxFlagToClear);
						}
					}
				}
			}
		}
	}
}
