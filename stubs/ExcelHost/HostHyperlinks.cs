// Stand-in for a range's Hyperlinks collection: adding a link to a cell.
using System;
using Microsoft.Office.Interop.Excel;

namespace ExcelHost
{
    public class HostHyperlinks : HostObject
    {
        internal static HostHyperlinks New() => Create<HostHyperlinks>(new[] { typeof(Hyperlinks) });

        /// <summary>
        /// Shows the text to display (else the address) in the anchor and keeps the link (Address,
        /// SubAddress, ScreenTip) as the anchor's format.
        /// </summary>
        public object Add(object Anchor, string Address, object SubAddress = null, object ScreenTip = null, object TextToDisplay = null)
        {
            var anchor = Anchor as HostRange ?? throw new ArgumentException("The anchor of a hyperlink is a range.");
            var link = anchor.Sheet.FormatBag("hyperlink@" + anchor.get_Address(), new[] { typeof(Hyperlink) })
                .Set("Address", Address)
                .Set("SubAddress", HostWorksheet.IsMissing(SubAddress) ? string.Empty : SubAddress)
                .Set("ScreenTip", HostWorksheet.IsMissing(ScreenTip) ? null : ScreenTip);
            anchor.Value = HostWorksheet.IsMissing(TextToDisplay) ? Address : TextToDisplay;
            return link.As<Hyperlink>();
        }
    }
}
