/*
 * Four fixed colors are parsed once from HTML hex codes when the class is first used and shared as
 * static read-only values.
 */
using System.Drawing;

namespace Talbevia.NX.Tools
{
    public static class TemplateColors
    {
        public static readonly Color White = ColorTranslator.FromHtml("#FFFFFF");
        public static readonly Color DarkBlue = ColorTranslator.FromHtml("#212D54");
        public static readonly Color LightBlue = ColorTranslator.FromHtml("#D7E7FD");
        public static readonly Color MediumBlue = ColorTranslator.FromHtml("#2F62F9");
    }
}
