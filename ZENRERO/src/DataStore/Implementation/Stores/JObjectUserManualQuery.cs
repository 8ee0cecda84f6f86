using ZENRERO.Models.DataObjects;
using System.Collections.Generic;

namespace ZENRERO.DataStore.Implementation.Stores
{
    /// <summary>
    /// Result of an OData query over users: the page of rows and the total number of matches.
    /// </summary>
    public class JObjectUserManualQuery
    {
        /// <summary>
        /// Associated results for this query
        /// </summary>
        public IEnumerable<User> results { get; set; }

        /// <summary>
        /// Number of documents in store
        /// </summary>
        public long count { get; set; }
    }
}
