using System.Threading.Tasks;
using ZENRERO.Models.WebServiceResults;

namespace ZENRERO.Services.Abstraction
{
    /// <summary>
    /// The address search of the company form.
    /// </summary>
    public interface IPlaceService
    {
        /// <summary>
        /// The places whose description contains the text.
        /// </summary>
        Task<Result> GetResult(string text);

        /// <summary>
        /// Name, position and address parts of one place.
        /// </summary>
        Task<PlaceDetail> GetResultDetail(string placeId);
    }
}
