// Stand-in for Community.OData.Linq (not served): what 002's InquiryCache calls, an OData $filter applied to an IQueryable.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.OData.Edm;

namespace Community.OData.Linq
{
    /// <summary>
    /// A sequence together with the model and settings that OData query options on it are read
    /// against.
    /// </summary>
    public class ODataQuery<T> : IQueryable<T>
    {
        internal ODataQuery(IQueryable<T> inner, IEdmModel edmModel, ODataSettings settings)
        {
            Inner = inner;
            EdmModel = edmModel;
            Settings = settings;
        }

        internal IQueryable<T> Inner { get; }

        public IEdmModel EdmModel { get; }

        public ODataSettings Settings { get; }

        public Type ElementType => Inner.ElementType;

        public Expression Expression => Inner.Expression;

        public IQueryProvider Provider => Inner.Provider;

        public IEnumerator<T> GetEnumerator() => Inner.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
