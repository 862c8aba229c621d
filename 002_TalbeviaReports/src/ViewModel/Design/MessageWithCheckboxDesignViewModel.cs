/*
 * Gives IMessageWithCheckboxViewModel fixed sample strings for the message, title, button and
 * checkbox label. Dialog members come from BasicDialogDesignViewModel.
 */
using Talbevia.Reports.Service;

namespace Talbevia.Reports.ViewModel.Design
{
    public class MessageWithCheckboxDesignViewModel
        : BasicDialogDesignViewModel
        , IMessageWithCheckboxViewModel
    {
        /// <summary>
        /// Always reads true. The empty setter drops any value written, so unchecking a bound
        /// checkbox never changes what this property returns.
        /// </summary>
        public bool IsCheckboxChecked
        {
            get
            {
                return true;
            }

            set
            {
            }
        }

        public string Text =>
            "Neque porro quisquam est, qui dolorem ipsum quia dolor sit amet, consectetur, adipisci velit, sed quia non numquam eius modi tempora incidunt ut labore et dolore magnam aliquam quaerat voluptatem. Ut enim ad minima veniam, quis nostrum exercitationem ullam corporis suscipit laboriosam, nisi ut aliquid ex ea commodi consequatur?";

        public string Title =>
            "De Finibus Bonorum et Malorum";

        public string DismissButtonText =>
            "Bene";

        public string CheckboxText =>
            "Dixi! Satis est!";
    }
}
