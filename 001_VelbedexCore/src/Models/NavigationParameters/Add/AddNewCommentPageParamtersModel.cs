namespace Velbedex.Core.Models.NavigationParameters.Add
{
    /// <summary>
    /// Parameters of AddNewCommentPageViewModel.Init; the property names must equal its parameter
    /// names.
    /// </summary>
    public class AddNewCommentPageParamtersModel
    {
        public AddNewCommentPageParamtersModel(string questionId, string text, bool isEditing, string commentId, bool isQuestion, string title)
        {
            this.questionId = questionId;
            this.text = text;
            this.isEditing = isEditing;
            this.commentId = commentId;
            this.isQuestion = isQuestion;
            this.title = title;
        }

        public AddNewCommentPageParamtersModel(string questionId, bool isQuestion, string title)
        {
            this.questionId = questionId;
            this.isQuestion = isQuestion;
            this.title = title;
        }

        public string questionId { get; set; }

        public bool isQuestion { get; set; }

        public bool isEditing { get; set; }

        public string commentId { get; set; }

        public string text { get; set; }

        public string title { get; set; }
    }
}
