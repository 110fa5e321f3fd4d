namespace Velbedex.Core.Models
{
    /// <summary>
    /// A user as returned by the API; keys match the property names case-insensitively.
    /// </summary>
    public class UserModel
    {
        public int Id { get; set; }

        public string Username { get; set; }

        public string Image { get; set; }

        public string Position { get; set; }
    }
}
