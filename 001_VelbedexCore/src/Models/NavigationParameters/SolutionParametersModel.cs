using Velbedex.Core.Enums;

namespace Velbedex.Core.Models.NavigationParameters
{
    /// <summary>
    /// Parameters of SolutionViewModel.Init, filled by property name; Attachments and Comments
    /// are JSON strings.
    /// </summary>
    public class SolutionParametersModel
    {
        public string Id { get; set; }

        public string QuestionId { get; set; }

        public string Username { get; set; }

        public string Position { get; set; }

        public string Image { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int CreatorId { get; set; }

        public ContentStateEnum ContentState { get; set; }

        public bool IsExpired { get; set; }

        public string Attachments { get; set; }

        public string Comments { get; set; }

        public string CommentId { get; set; }

        public bool NavigateToSolutionComment { get; set; }

        public bool NavigatedFromNotification { get; set; }
    }
}
