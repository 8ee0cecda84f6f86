/*
 * Opportunity store with two filtered queries, one by contact id and one by user id together with
 * an opportunity step id.
 */
using ZENRERO.Models.DataObjects;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction.Stores
{
    public interface IOpportunityStore : IBaseStore<Opportunity>
    {
        Task<IEnumerable<Opportunity>> GetOpportunitiesByContactId(string id);
        Task<IEnumerable<Opportunity>> GetOpportunitiesByUserIdAndOpportunityStepId(string id, string opportunityStepId);
    }
}
