/*
 * Contract that turns an array of key values into another array, using reflected property
 * descriptions as the target shapes.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Talbevia.Reports.Inquiry.Caching
{
    public interface ICoerceInquiryCacheKeys
    {
        object[] CoerceKeys(object[] keys, IEnumerable<PropertyInfo> propertyTypes);
    }
}
