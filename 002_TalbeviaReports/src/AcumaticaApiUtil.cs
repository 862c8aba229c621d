/*
 * Checks whether a base URL answers a HEAD request on its SOAP path, and shortens SOAP fault and
 * REST API exception text into readable messages. A fixed en-US culture is exposed for formatting
 * API values.
 */
using System;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Talbevia.Reports.Api.Client;

namespace Talbevia.Reports
{
	static class AcumaticaApiUtil
	{
		public const string ApiCulture = "en-US";
		public static IFormatProvider FormatProvider { get; } = CultureInfo.CreateSpecificCulture(ApiCulture);
		/// <summary>
		/// Any SystemException raised while creating or sending the request yields false; the
		/// response is disposed unread, so only reaching the server counts.
		/// </summary>
		public static async Task<bool> IsValidAcumaticaUrlAsync(string url)
		{
			try
			{
				var request = System.Net.WebRequest.Create($"{url}/Soap/.asmx");
				request.Method = WebRequestMethods.Http.Head;
				using ((await request.GetResponseAsync().ConfigureAwait(false)))
				{
				}
				return true;
			}
			catch (SystemException) //WebException, IOException, possibly others
			{
				return false;
			}
		}

		public static string ParseScreenApiErrorMessage(this FaultException ex)
		{
			try
			{
				var exceptionMessage = ex.Message;

				// Get rid of the stack trace unfortunately included after the exception message
				var indexOfNewLine = exceptionMessage.IndexOf('\n');
				// A newline at index 0 is left in place, because only a positive index trims.
				if (indexOfNewLine > 0)
				{
					exceptionMessage = exceptionMessage.Remove(indexOfNewLine);
				}

				// Get rid of exception namespace, just keep the actual message
				var indexOfMessageSeparator = exceptionMessage.IndexOf("Error:");
				if (indexOfMessageSeparator > 0)
				{
					exceptionMessage = exceptionMessage.Substring(indexOfMessageSeparator);
				}

				// Remove the ".." at the end of the message
				if (exceptionMessage.EndsWith(".."))
				{
					// Only one trailing dot is dropped: "Error: Bad value.." becomes "Error: Bad
					// value.".
					exceptionMessage = exceptionMessage.Substring(0, exceptionMessage.Length - 1);
				}

				return exceptionMessage;
			}
			catch
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Three extraction attempts run in order, and ex.Message is the last fallback; any attempt
		/// that throws (bad JSON, or a missing member read on null) yields null, so the next one is
		/// tried.
		/// </summary>
		public static string ParseRestApiErrorMessage(this ApiException ex) =>
			TryReturn(() => ((dynamic)JToken.Parse(ex.ErrorContent)).exceptionMessage.ToString())
			?? TryReturn(() => ((dynamic)JToken.Parse(ex.ErrorContent)).message.ToString())
			?? TryReturn(() => ((dynamic)ex.ErrorContent).ExceptionMessage)
			?? ex.Message;

		private static TResult TryReturn<TResult>(Func<TResult> getter) where TResult: class
		{
			try
			{
				return getter();
			}
			catch
			{
				return null;
			}
		}
	}
}
