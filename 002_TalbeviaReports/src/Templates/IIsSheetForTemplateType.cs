/*
 * Tests whether a sheet object belongs to a template type, given either as a Type or as a string.
 */
using System;

namespace Talbevia.Reports.Templates
{
    public interface IIsSheetForTemplateType
    {
        bool IsSheetForTemplateType(object sheet, Type type);
        bool IsSheetForTemplateType(object sheet, string type);
    }
}
