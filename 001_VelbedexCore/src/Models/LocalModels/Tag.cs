namespace Velbedex.Core.Models.LocalModels
{
    /// <summary>
    /// A tag chip; IsAutoCompleteTag marks tags suggested by the server.
    /// </summary>
    public class Tag
    {
        public string FullText { get; set; }

        public bool IsAutoCompleteTag { get; set; }

        public string DisplayText => FullText;
    }
}
