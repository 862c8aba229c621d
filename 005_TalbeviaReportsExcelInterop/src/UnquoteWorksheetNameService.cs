/*
 * Strips one pair of surrounding single quotes if present, then collapses every doubled quote to a
 * single one; for example, 'Foo''s' becomes Foo's.
 */
using System;
using System.Web;

namespace Talbevia.Reports.ExcelInterop {
  public class UnquoteWorksheetNameService : IUnquoteWorksheetName {
    public string UnquoteIfNeeded(string text) {
      return UnwrapIfNeeded(text).Replace("''", "'");
    }

    static string UnwrapIfNeeded(string text) {
      // The length check stops a lone quote from counting as both the opening and the closing
      // quote.
      if (text.Length >= 2 && text.StartsWith("'", StringComparison.InvariantCulture) && text.EndsWith("'", StringComparison.InvariantCulture))
      {
        return text.Substring(1, text.Length - 2);
      }
      else
      {
        return text;
      }      
    }
  }
}
