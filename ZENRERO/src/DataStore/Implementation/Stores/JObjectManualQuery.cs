using ZENRERO.Models.DataObjects;
using System.Collections.Generic;

namespace ZENRERO.DataStore.Implementation.Stores
{
    /// <summary>
    /// Plain holder with public settable properties; results may be null until assigned, and count
    /// is not checked against it.
    /// </summary>
    public class JObjectManualQuery
    {
        /// <summary>
        /// Associated results for this query
        /// </summary>
        public IEnumerable<Contact> results { get; set; }

        /// <summary>
        /// Number of documents in store
        /// </summary>
        public long count { get; set; }
    }
}
