namespace Velbedex.Core.Models.NavigationParameters
{
    /// <summary>
    /// Parameters of ShareViewModel.Init; the property names must equal its parameter names.
    /// </summary>
    public class ShareParameters
    {
        public ShareParameters(int id, bool isQuestion)
        {
            this.id = id;
            this.isQuestion = isQuestion;
        }

        public int id { get; set; }

        public bool isQuestion { get; set; }
    }
}
