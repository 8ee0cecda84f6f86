/*
 * Sends the address search text or a place id to the backend's custom API through the shared
 * mobile client. It then maps the JSON answer onto the result types.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using ZENRERO.DataStore.Implementation;
using ZENRERO.Models.WebServiceResults;
using ZENRERO.Services.Abstraction;

namespace ZENRERO.Services.Implementation
{
    /// <summary>
    /// Asks the backend's address search through the signed-in client.
    /// </summary>
    public class PlaceService : IPlaceService
    {
        public async Task<Result> GetResult(string text)
        {
            // The text goes as the "input" query parameter of a GET; with ConfigureAwait(false)
            // the rest of the method does not come back to the caller's context.
            var result = await StoreManagerGen.MobileService.InvokeApiAsync("places/autocomplete", HttpMethod.Get, new Dictionary<string, string> { { "input", text } }).ConfigureAwait(false);
            return result.ToObject<Result>();
        }

        public async Task<PlaceDetail> GetResultDetail(string placeId)
        {
            var result = await StoreManagerGen.MobileService.InvokeApiAsync("places/details", HttpMethod.Get, new Dictionary<string, string> { { "place_id", placeId } }).ConfigureAwait(false);
            return result.ToObject<PlaceDetail>();
        }
    }
}
