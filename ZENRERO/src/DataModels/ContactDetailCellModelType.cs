/*
 * Lists four cell kinds: Action, Opportunity, Activity and Empty.
 */
namespace ZENRERO.DataModels
{
    public enum ContactDetailCellModelType
    {
        Action,
        Opportunity,
        Activity,
        Empty
    }
}
