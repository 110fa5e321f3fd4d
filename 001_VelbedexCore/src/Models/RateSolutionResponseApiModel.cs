/*
 * Rating summary. Rating starts at 0 and Details starts as an empty object, so neither is null
 * unless the JSON holds null for it.
 */
namespace Velbedex.Core.Models
{
    public class RateSolutionResponseApiModel
    {
        public string Solution { get; set; }

        public int? Rating { get; set; } = 0;

        public int Total { get; set; }

        public double Average { get; set; }
        public RateDetailsModel Details { get; set; } = new RateDetailsModel();
    }
}
