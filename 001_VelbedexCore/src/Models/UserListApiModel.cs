using Newtonsoft.Json;
using System.Collections.Generic;

namespace Velbedex.Core.Models
{
    /// <summary>
    /// A page of users with total count.
    /// </summary>
    public class UserListApiModel 
    {
        public int Total { get; set; }

        /// <summary>
        /// Links kept as an untyped object.
        /// </summary>
        [JsonProperty("_links")]
        public object Links { get; set; }

        public IEnumerable<UserModel> Items { get; set; }
    }
}
