/*
 * Filter kinds, where Standart shares ListSelector's value and compares equal.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
namespace ZENRERO.DataModels
{
    public enum FilterType
    {
        ListSelector,
        SearchCode,
        Standart = ListSelector,
    }
}
