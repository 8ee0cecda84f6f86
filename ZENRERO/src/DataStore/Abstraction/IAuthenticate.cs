/*
 * Async login and logout, each returning a bool; login can run silently.
 */
using System.Threading.Tasks;

namespace ZENRERO.DataStore.Abstraction
{
    public interface IAuthenticate
    {
        Task<bool> LoginAsync(bool useSilent = false);
        Task<bool> LogoutAsync();
    }
}
