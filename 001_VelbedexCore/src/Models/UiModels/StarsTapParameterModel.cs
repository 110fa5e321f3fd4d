namespace Velbedex.Core.Models.UiModels
{
    /// <summary>
    /// Argument of a rating-bar tap: the rated record's Id and the Stars chosen.
    /// </summary>
    public class StarsTapParameterModel
    {
        public string Id { get; set; }

        public int Stars { get; set; }
    }
}
