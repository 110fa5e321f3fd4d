/*
 * Holds the flow layout options and the number of items placed on the current line. The copy
 * constructor builds new FlowLayoutOptions from the source's options instead of sharing the same
 * object.
 */
namespace Velbedex.Droid.Views.Controls
{
    public class LayoutContext
    {
        public FlowLayoutOptions LayoutOptions { get; set; }
        public int CurrentLineItemCount { get; set; }

        public LayoutContext(FlowLayoutOptions flowLayoutOptions)
        {
            LayoutOptions = flowLayoutOptions;
        }

        public LayoutContext(LayoutContext layoutContext)
        {
            CurrentLineItemCount = layoutContext.CurrentLineItemCount;
            LayoutOptions = new FlowLayoutOptions(layoutContext.LayoutOptions);
        }
    }
}
