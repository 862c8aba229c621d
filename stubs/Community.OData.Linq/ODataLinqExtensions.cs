// Stand-in for Community.OData.Linq (not served): what 002's InquiryCache calls, an OData $filter applied to an IQueryable.
using System;
using System.Collections.Generic;
using System.Linq;
using Community.OData.Linq.OData.Query;
using Microsoft.OData.Edm;
using Microsoft.OData.UriParser;

namespace Community.OData.Linq
{
    public static class ODataLinqExtensions
    {
        /// <summary>
        /// Prepares the sequence for OData query options read against <paramref name="edmModel"/>;
        /// <paramref name="configuration"/>, if given, adjusts the settings.
        /// </summary>
        public static ODataQuery<T> OData<T>(this IQueryable<T> query, Action<ODataSettings> configuration, IEdmModel edmModel)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            if (edmModel == null)
                throw new ArgumentNullException(nameof(edmModel));

            var settings = new ODataSettings();
            configuration?.Invoke(settings);

            return new ODataQuery<T>(query, edmModel, settings);
        }

        /// <summary>
        /// Keeps the rows that match the OData $filter expression <paramref name="filterText"/>,
        /// whose names are those of the entity set <paramref name="entitySetName"/> in the model
        /// and of <typeparamref name="T"/>'s properties. A blank filter keeps every row.
        /// </summary>
        public static ODataQuery<T> Filter<T>(this ODataQuery<T> query, string filterText, string entitySetName)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            if (string.IsNullOrWhiteSpace(filterText))
                return query;

            var entitySet = query.EdmModel.EntityContainer?.FindEntitySet(entitySetName)
                            ?? throw new ArgumentException($"The entity set '{entitySetName}' is not in the model.", nameof(entitySetName));

            var filterClause = new ODataQueryOptionParser(query.EdmModel, entitySet.EntityType(), entitySet,
                    new Dictionary<string, string> { ["$filter"] = filterText })
                .ParseFilter();

            var handleNullPropagation = query.Settings.QuerySettings.HandleNullPropagation switch
            {
                HandleNullPropagationOption.True => true,
                HandleNullPropagationOption.False => false,
                _ => query.Inner.Provider is EnumerableQuery,
            };

            var predicate = new FilterBinder<T>(handleNullPropagation, query.Settings.ValidationSettings.MaxNodeCount).Bind(filterClause);

            return new ODataQuery<T>(query.Inner.Where(predicate), query.EdmModel, query.Settings);
        }
    }
}
