/*
 * Defines the JSON shapes for per-auth-type profile edit permissions, content editing options and
 * user score settings. Newtonsoft.Json binds each property to the snake_case key named in its
 * attribute, and keys missing from the payload leave bools false and references null.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class AuthTypePermission
    {
        [JsonProperty("saml")]
        public Saml Saml { get; set; }

        /// <summary>
        /// The simple block reuses the Saml type, so both auth types carry the same six
        /// change-allowed flags, and either block is null when its key is absent.
        /// </summary>
        [JsonProperty("simple")]
        public Saml Simple { get; set; }
    }
    public class Saml
    {
        [JsonProperty("email_change_allowed")]
        public bool EmailChangeAllowed { get; set; }

        [JsonProperty("image_change_allowed")]
        public bool ImageChangeAllowed { get; set; }

        [JsonProperty("extended_user_properties_change_allowed")]
        public bool ExtendedUserPropertiesChangeAllowed { get; set; }

        [JsonProperty("location_about_change_allowed")]
        public bool LocationAboutChangeAllowed { get; set; }

        [JsonProperty("name_change_allowed")]
        public bool NameChangeAllowed { get; set; }

        [JsonProperty("password_change_allowed")]
        public bool PasswordChangeAllowed { get; set; }
    }

    public class ContentEditing
    {
        [JsonProperty("raw_html_allowed")]
        public bool RawHtmlAllowed { get; set; }

        [JsonProperty("tables_allowed")]
        public bool TablesAllowed { get; set; }

        /// <summary>
        /// Null, not empty, when the key is missing, so check before enumerating.
        /// </summary>
        [JsonProperty("allowed_iframe_sources")]
        public string[] AllowedIframeSources { get; set; }
    }

    public class UserScore
    {
        /// <summary>
        /// Parsed by Newtonsoft's date handling; a missing key leaves DateTime's default, the
        /// minimum value.
        /// </summary>
        [JsonProperty("start")]
        public System.DateTime Start { get; set; }

        [JsonProperty("frontend_enabled")]
        public bool FrontendEnabled { get; set; }

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }

        [JsonProperty("max_level")]
        public int MaxLevel { get; set; }
    }
}
