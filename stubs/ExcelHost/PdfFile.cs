// Stand-in for Excel's PDF export (a renderer, not rebuilt): a plain PDF of text pages, each sheet's shown values a line a row.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ExcelHost
{
    public static class PdfFile
    {
        private const int LinesPerPage = 60;

        /// <summary>
        /// One page (or more, sixty lines each) a sheet, in Helvetica; a character outside Latin-1 shows as '?'.
        /// </summary>
        public static void Write(string path, IEnumerable<IReadOnlyList<string>> sheets)
        {
            var pages = sheets.SelectMany(lines => Enumerable.Range(0, System.Math.Max(1, (lines.Count + LinesPerPage - 1) / LinesPerPage))
                .Select(page => lines.Skip(page * LinesPerPage).Take(LinesPerPage))).ToList();
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((_, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            foreach (var (lines, i) in pages.Select((lines, i) => (lines, i)))
            {
                var content = "BT /F1 10 Tf 14 TL 40 800 Td " + string.Concat(lines.Select(l => "(" + Escape(l) + ") ' ")) + "ET";
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
            }

            var text = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            foreach (var (body, i) in objects.Select((body, i) => (body, i)))
            {
                offsets.Add(text.Length);
                text.Append($"{i + 1} 0 obj\n{body}\nendobj\n");
            }

            var xref = text.Length;
            text.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => text.Append($"{o:D10} 00000 n \n"));
            text.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            File.WriteAllBytes(path, text.ToString().Select(c => c > 255 ? (byte)'?' : (byte)c).ToArray());
        }

        private static string Escape(string line) => line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }
}
