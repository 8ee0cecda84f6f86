/*
 * Chooses the cell template for a contact-detail row from its CellModelType.
 */
using ZENRERO.DataModels;
using Xamarin.Forms;

namespace ZENRERO.Helpers.Template
{
    /// <summary>
    /// Picks the cell template of a contact-detail row from its CellModelType; any other item gets
    /// the empty template.
    /// </summary>
    public class PersonDetailTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Assigned by whoever creates the selector. A template left unset makes matching rows get
        /// null.
        /// </summary>
        public DataTemplate EmptyTemplate { get; set; }
        public DataTemplate ActionTemplate { get; set; }
        public DataTemplate OpportunitiesTemplate { get; set; }
        public DataTemplate ActivityTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // An item that is not a ContactDetailCellModel yields null, which falls to the default
            // branch and gets EmptyTemplate, as does any unlisted type value.
            switch ((item as ContactDetailCellModel)?.CellModelType)
            {
                case ContactDetailCellModelType.Action:
                    return ActionTemplate;
                case ContactDetailCellModelType.Opportunity:
                    return OpportunitiesTemplate;
                case ContactDetailCellModelType.Activity:
                    return ActivityTemplate;
                default:
                    return EmptyTemplate;
            }
        }
    }
}
