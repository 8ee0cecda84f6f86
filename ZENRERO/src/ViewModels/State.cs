namespace ZENRERO.ViewModels
{
    /// <summary>
    /// An opportunity's state; its name is what Opportunity.State stores.
    /// </summary>
    public enum State
    {
        inProgress,
        won,
        lost
    }
}
