/*
 * Inquiry name, available as a current value and as an observable.
 */
using System;

namespace Talbevia.Reports.ExcelInterop.IntelliSense.Listeners
{
public interface IInquiryContext
{
string CurrentInquiryName { get; }
IObservable< string > InquiryName { get; }
}
}
