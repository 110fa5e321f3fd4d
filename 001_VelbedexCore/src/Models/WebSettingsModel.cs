/*
 * Maps the site-wide settings JSON onto one flat object with Newtonsoft.Json, binding each
 * property to the snake_case key in its attribute. Three nested blocks use the permission, content
 * editing and user score classes. Keys absent from the payload leave bools false, ints zero, and
 * strings, arrays and nested objects null. For bool flags, a missing key therefore reads the same
 * as one set to false.
 */
using Newtonsoft.Json;

namespace Velbedex.Core.Models
{
    public class WebSettingsModel
    {
        [JsonProperty("recaptcha_site_key")]
        public string RecaptchaSiteKey { get; set; }

        [JsonProperty("fullname_reversed")]
        public bool FullnameReversed { get; set; }

        /// <summary>
        /// Typed as object, so whatever JSON value arrives is kept without conversion, and callers
        /// must check its runtime type before use.
        /// </summary>
        [JsonProperty("google_analytics_tracking_id")]
        public object GoogleAnalyticsTrackingId { get; set; }

        [JsonProperty("default_language")]
        public string DefaultLanguage { get; set; }

        [JsonProperty("user_score_frontend_enabled")]
        public bool UserScoreFrontendEnabled { get; set; }

        [JsonProperty("disclaimer_enabled")]
        public bool DisclaimerEnabled { get; set; }

        [JsonProperty("default_user_image")]
        public string DefaultUserImage { get; set; }

        [JsonProperty("use_formal_language")]
        public bool UseFormalLanguage { get; set; }

        /// <summary>
        /// Nested block whose saml and simple parts each hold their own change-allowed flags; the
        /// whole block is null when the key is absent.
        /// </summary>
        [JsonProperty("auth_type_permission")]
        public AuthTypePermission AuthTypePermission { get; set; }

        /// <summary>
        /// Kept as the raw string from the JSON; nothing here parses it into a time value.
        /// </summary>
        [JsonProperty("default_solution_validation_period")]
        public string DefaultSolutionValidationPeriod { get; set; }

        [JsonProperty("email_delivery_enabled")]
        public bool EmailDeliveryEnabled { get; set; }

        [JsonProperty("relevant_user_activity_auto_kpis")]
        public string RelevantUserActivityAutoKpis { get; set; }

        /// <summary>
        /// Null rather than empty when the key is missing, so enumerate only after a null check;
        /// the same holds for every array in this class.
        /// </summary>
        [JsonProperty("upload_file_types")]
        public string[] UploadFileTypes { get; set; }

        [JsonProperty("mobile_app_oauth_client_id_ios")]
        public string MobileAppOauthClientIdIos { get; set; }

        [JsonProperty("auth_types")]
        public string[] AuthTypes { get; set; }

        [JsonProperty("show_average_rating_to_user")]
        public bool ShowAverageRatingToUser { get; set; }

        [JsonProperty("delete_solved_questions")]
        public bool DeleteSolvedQuestions { get; set; }

        [JsonProperty("hide_tags")]
        public bool HideTags { get; set; }

        [JsonProperty("appendix_user_search_clip")]
        public string[] AppendixUserSearchClip { get; set; }

        /// <summary>
        /// Elements are typed object, so each custom field arrives as a Newtonsoft JSON token or
        /// primitive and has to be inspected at runtime.
        /// </summary>
        [JsonProperty("user_custom_fields")]
        public object[] UserCustomFields { get; set; }

        [JsonProperty("solution_validation_enabled")]
        public bool SolutionValidationEnabled { get; set; }

        [JsonProperty("user_creation_default_roles")]
        public string[] UserCreationDefaultRoles { get; set; }

        [JsonProperty("mobile_app_oauth_client_id_android")]
        public string MobileAppOauthClientIdAndroid { get; set; }

        [JsonProperty("ribbon_text")]
        public string RibbonText { get; set; }

        [JsonProperty("anonymize_deleted_users")]
        public bool AnonymizeDeletedUsers { get; set; }

        [JsonProperty("notification_channel_email_enabled")]
        public bool NotificationChannelEmailEnabled { get; set; }

        [JsonProperty("mobile_app_store_url_ios")]
        public string MobileAppStoreUrlIos { get; set; }

        [JsonProperty("auth_simple_remember_me_enabled")]
        public bool AuthSimpleRememberMeEnabled { get; set; }

        [JsonProperty("default_auth_type")]
        public string DefaultAuthType { get; set; }

        [JsonProperty("allow_inactive_user_interaction")]
        public bool AllowInactiveUserInteraction { get; set; }

        [JsonProperty("solution_value_allow_all")]
        public bool SolutionValueAllowAll { get; set; }

        [JsonProperty("tag_extraction_enabled")]
        public bool TagExtractionEnabled { get; set; }

        [JsonProperty("available_content_languages")]
        public string[] AvailableContentLanguages { get; set; }

        [JsonProperty("mobile_app_store_url_android")]
        public string MobileAppStoreUrlAndroid { get; set; }

        /// <summary>
        /// Null when absent, and its own iframe source list is likewise null rather than empty.
        /// </summary>
        [JsonProperty("content_editing")]
        public ContentEditing ContentEditing { get; set; }

        [JsonProperty("solution_value_enabled")]
        public bool SolutionValueEnabled { get; set; }

        /// <summary>
        /// Separate from the top-level user_score_enabled and user_score_frontend_enabled flags;
        /// the payload carries both, and nothing here keeps them in step.
        /// </summary>
        [JsonProperty("user_score")]
        public UserScore UserScore { get; set; }

        [JsonProperty("ribbon_enabled")]
        public bool RibbonEnabled { get; set; }

        [JsonProperty("notification_channel_skype_for_business_enabled")]
        public bool NotificationChannelSkypeForBusinessEnabled { get; set; }

        /// <summary>
        /// Defaults to zero when the key is missing, which callers must tell apart from a real
        /// configured limit.
        /// </summary>
        [JsonProperty("question_title_max_length")]
        public int QuestionTitleMaxLength { get; set; }

        [JsonProperty("appendix_user_info_clip")]
        public string[] AppendixUserInfoClip { get; set; }

        [JsonProperty("layout_velbedex_branding_enabled")]
        public bool LayoutVelbedexBrandingEnabled { get; set; }

        [JsonProperty("static_host")]
        public string StaticHost { get; set; }

        [JsonProperty("question_flagging_enabled")]
        public bool QuestionFlaggingEnabled { get; set; }

        [JsonProperty("user_score_enabled")]
        public bool UserScoreEnabled { get; set; }

        [JsonProperty("hint_emails_enabled")]
        public bool HintEmailsEnabled { get; set; }

        [JsonProperty("available_interface_languages")]
        public string[] AvailableInterfaceLanguages { get; set; }

        /// <summary>
        /// Zero when absent; it and the URL below come from separate keys, and nothing here checks
        /// that they agree.
        /// </summary>
        [JsonProperty("piwik_analytics_page_id")]
        public int PiwikAnalyticsPageId { get; set; }

        [JsonProperty("anonymize_users_email")]
        public bool AnonymizeUsersEmail { get; set; }

        [JsonProperty("piwik_analytics_url")]
        public string PiwikAnalyticsUrl { get; set; }
    }
}
