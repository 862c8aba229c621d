/*
 * Shows the key-fields editor for an inquiry and returns the chosen key field names.
 */
using System.Collections.Generic;
using Talbevia.Reports.ViewModel;

namespace Talbevia.Reports.Service
{
    public interface IGIKeyFieldsEditor
    {
        string[] Show(IEnumerable<KeyFieldsItemViewModel> allCandidates, string[] currentKeyFields, string giName);
    }
}
