namespace Velbedex.Core.ViewModels
{
    public partial class AddNewSolutionViewModel
    {
        /// <summary>
        /// Parameters of Init; the property names must equal its parameter names.
        /// </summary>
        public class Nav
        {
            public Nav(string questionId, bool isEditing, string solutionId, string text, string title, string attachments)
            {
                this.questionId = questionId;
                this.isEditing = isEditing;
                this.solutionId = solutionId;
                this.text = text;
                this.title = title;
                this.attachments = attachments;
            }

            public string questionId { get; set; }

            public bool isEditing { get; set; }

            public string solutionId { get; set; }

            public string text { get; set; }

            public string title { get; set; }

            public string attachments { get; set; }
        }
    }
}
