namespace Velbedex.Core.Models.LocalModels
{
    /// <summary>
    /// A solution's rating: the average, the caller's own Rating, the Total count and the
    /// per-star Details.
    /// </summary>
    public class RatingLocalModel
    {
        public double? Average { get; set; }

        public int? Rating { get; set; }

        public int Total { get; set; }

        public RateDetailsModel Details { get; set; }

        /// <summary>
        /// Whether the solution is the current user's own.
        /// </summary>
        public bool IsMain { get; set; }
    }
}
