namespace Velbedex.Core.Resources {
    using System.Reflection;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Localisation_fr {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Localisation_fr() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velbedex.Core.Resources.Localisation_fr", typeof(Localisation_fr).GetTypeInfo().Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Message&quot;.
        /// </summary>
        internal static string addNewComment_commentLabel_text {
            get {
                return ResourceManager.GetString("addNewComment_commentLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Ajouter un commentaire&quot;.
        /// </summary>
        internal static string addNewComment_pageTitle {
            get {
                return ResourceManager.GetString("addNewComment_pageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Oups, votre solution n&apos;a pas été envoyée.&quot;.
        /// </summary>
        internal static string addNewSolution_error_solutionWasNotSent {
            get {
                return ResourceManager.GetString("addNewSolution_error_solutionWasNotSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Ajouter une solution&quot;.
        /// </summary>
        internal static string addNewSolution_pageTitle {
            get {
                return ResourceManager.GetString("addNewSolution_pageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Solution&quot;.
        /// </summary>
        internal static string addNewSolution_solutionLabel_text {
            get {
                return ResourceManager.GetString("addNewSolution_solutionLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Rajouter un fichier&quot;.
        /// </summary>
        internal static string askNewQuestion_addFileButton {
            get {
                return ResourceManager.GetString("askNewQuestion_addFileButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;POSTER&quot;.
        /// </summary>
        internal static string askNewQuestion_askButton {
            get {
                return ResourceManager.GetString("askNewQuestion_askButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Voulez-vous enregistrer la question pour terminer plus tard?&quot;.
        /// </summary>
        internal static string askNewQuestion_closeConfirmation {
            get {
                return ResourceManager.GetString("askNewQuestion_closeConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Vous pourrez retrouver votre question dans &quot;Mes questions&quot;.&quot;.
        /// </summary>
        internal static string askNewQuestion_closeDetails {
            get {
                return ResourceManager.GetString("askNewQuestion_closeDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Titre&quot;.
        /// </summary>
        internal static string askNewQuestion_description_backButtonLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_description_backButtonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Décrivez votre problème ici... Notre communauté se concentre sur des questions significatives.&quot;.
        /// </summary>
        internal static string askNewQuestion_description_descriptionPlaceholder {
            get {
                return ResourceManager.GetString("askNewQuestion_description_descriptionPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Téléversez votre document ci-dessous ou partagez des captures d&apos;écran nous aidant à comprendre davantage.&quot;.
        /// </summary>
        internal static string askNewQuestion_description_motivationText {
            get {
                return ResourceManager.GetString("askNewQuestion_description_motivationText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Tags&quot;.
        /// </summary>
        internal static string askNewQuestion_description_nextButtonLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_description_nextButtonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Question détaillée&quot;.
        /// </summary>
        internal static string askNewQuestion_description_topLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_description_topLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Téléverser des documents&quot;.
        /// </summary>
        internal static string askNewQuestion_description_uploadButtonText {
            get {
                return ResourceManager.GetString("askNewQuestion_description_uploadButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Question&quot;.
        /// </summary>
        internal static string askNewQuestion_descriptionLabel_text {
            get {
                return ResourceManager.GetString("askNewQuestion_descriptionLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Désolé, votre question n&apos;a pas été publiée.&quot;.
        /// </summary>
        internal static string askNewQuestion_error_questionWasNotPublished {
            get {
                return ResourceManager.GetString("askNewQuestion_error_questionWasNotPublished", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Création de votre question en cours&quot;.
        /// </summary>
        internal static string askNewQuestion_loadingDialog_creatingQuestionMessage {
            get {
                return ResourceManager.GetString("askNewQuestion_loadingDialog_creatingQuestionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Poser une question&quot;.
        /// </summary>
        internal static string askNewQuestion_pageTitle {
            get {
                return ResourceManager.GetString("askNewQuestion_pageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;OK&quot;.
        /// </summary>
        internal static string askNewQuestion_tag_doneButton {
            get {
                return ResourceManager.GetString("askNewQuestion_tag_doneButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Description&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_backButtonLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_backButtonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Veuillez sélectionner au moins 2 tags pertinents.&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_insufficientTagsAlert {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_insufficientTagsAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Aperçu&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_nextButtonLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_nextButtonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Comment souhaitez-vous étiquetter votre question?&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_notificationLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_notificationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Poser une question&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_pageTitle {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_pageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Ajouter des tags&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_tagsPlaceholder {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_tagsPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Veuillez sélectionner amxiimum 5 tags.&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_toManyTagsAlert {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_toManyTagsAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Tags&quot;.
        /// </summary>
        internal static string askNewQuestion_tags_topLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_tags_topLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Tags&quot;.
        /// </summary>
        internal static string askNewQuestion_tagsLabel_text {
            get {
                return ResourceManager.GetString("askNewQuestion_tagsLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Assistant suggéré&quot;.
        /// </summary>
        internal static string askNewQuestion_title_backButtonLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_title_backButtonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Veuillez sélectionner au maximum 150 charactères&quot;.
        /// </summary>
        internal static string askNewQuestion_title_insufficientСharacterAlert {
            get {
                return ResourceManager.GetString("askNewQuestion_title_insufficientСharacterAlert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Continuer&quot;.
        /// </summary>
        internal static string askNewQuestion_title_nextButtonLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_title_nextButtonLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Quelle question avez-vous ?&quot;.
        /// </summary>
        internal static string askNewQuestion_title_notificationLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_title_notificationLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Ajouter un titre&quot;.
        /// </summary>
        internal static string askNewQuestion_title_titlePlaceholder {
            get {
                return ResourceManager.GetString("askNewQuestion_title_titlePlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Titre de la question&quot;.
        /// </summary>
        internal static string askNewQuestion_title_topLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_title_topLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Veuillez saisir votre question&quot;.
        /// </summary>
        internal static string askNewQuestion_title_topSearchLabel {
            get {
                return ResourceManager.GetString("askNewQuestion_title_topSearchLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Titre&quot;.
        /// </summary>
        internal static string askNewQuestion_titleLabel_text {
            get {
                return ResourceManager.GetString("askNewQuestion_titleLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;téléverser des documents&quot;.
        /// </summary>
        internal static string askNewQuestion_toolbar_attachmentsPlaceholder {
            get {
                return ResourceManager.GetString("askNewQuestion_toolbar_attachmentsPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Décrivez votre problème ici...&quot;.
        /// </summary>
        internal static string askNewQuestion_toolbar_descriptionPlaceholder {
            get {
                return ResourceManager.GetString("askNewQuestion_toolbar_descriptionPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Poster&quot;.
        /// </summary>
        internal static string askNewQuestion_toolbar_postButton {
            get {
                return ResourceManager.GetString("askNewQuestion_toolbar_postButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Sauvegarder&quot;.
        /// </summary>
        internal static string askNewQuestion_toolbar_saveQuestionButton {
            get {
                return ResourceManager.GetString("askNewQuestion_toolbar_saveQuestionButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Ajouter des tags&quot;.
        /// </summary>
        internal static string askNewQuestion_toolbar_tagsPlaceholder {
            get {
                return ResourceManager.GetString("askNewQuestion_toolbar_tagsPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Description&quot;.
        /// </summary>
        internal static string askQuestionPage_bsckButton_title {
            get {
                return ResourceManager.GetString("askQuestionPage_bsckButton_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Votre réponse&quot;.
        /// </summary>
        internal static string askQuestionPage_nextButton_title {
            get {
                return ResourceManager.GetString("askQuestionPage_nextButton_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Poser une question&quot;.
        /// </summary>
        internal static string askQuestionPage_pageTitle_askQuestion {
            get {
                return ResourceManager.GetString("askQuestionPage_pageTitle_askQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;L&apos;authentification a échoué.&quot;.
        /// </summary>
        internal static string authorisation_alert_authorisationFailedMessage {
            get {
                return ResourceManager.GetString("authorisation_alert_authorisationFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Nous avons eu un problème avec les données récupérées.&quot;.
        /// </summary>
        internal static string authorisation_alert_parsingDataErrorMessage {
            get {
                return ResourceManager.GetString("authorisation_alert_parsingDataErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Ce Qr Code ne peut pas être utilisé pour se connecter. Merci de réssayer.&quot;.
        /// </summary>
        internal static string authorisation_error_canNotScanCodeMessage {
            get {
                return ResourceManager.GetString("authorisation_error_canNotScanCodeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Impossible d&apos;utiliser ce code&quot;.
        /// </summary>
        internal static string authorisation_error_canNotScanCodeTitle {
            get {
                return ResourceManager.GetString("authorisation_error_canNotScanCodeTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Authentification en cours&quot;.
        /// </summary>
        internal static string authorisation_loadingDialog_authorisation {
            get {
                return ResourceManager.GetString("authorisation_loadingDialog_authorisation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Assitant des questions de personnes du métier&quot;.
        /// </summary>
        internal static string authorisationPage_descriptionLabel_text {
            get {
                return ResourceManager.GetString("authorisationPage_descriptionLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Scanner&quot;.
        /// </summary>
        internal static string authorisationPage_scanButton_title {
            get {
                return ResourceManager.GetString("authorisationPage_scanButton_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;VelbeDex Assistant&quot;.
        /// </summary>
        internal static string authorisationPage_titleLabel_text {
            get {
                return ResourceManager.GetString("authorisationPage_titleLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Annuler&quot;.
        /// </summary>
        internal static string cancelButton_title {
            get {
                return ResourceManager.GetString("cancelButton_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Auteur de la question&quot;.
        /// </summary>
        internal static string commentModel_questionAuthor {
            get {
                return ResourceManager.GetString("commentModel_questionAuthor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Message&quot;.
        /// </summary>
        internal static string commentView_textView_placeholder {
            get {
                return ResourceManager.GetString("commentView_textView_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Nouveau&quot;.
        /// </summary>
        internal static string content_indicator_new {
            get {
                return ResourceManager.GetString("content_indicator_new", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Mis à jour&quot;.
        /// </summary>
        internal static string content_indicator_updated {
            get {
                return ResourceManager.GetString("content_indicator_updated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Annuler&quot;.
        /// </summary>
        internal static string deleteFile_cancelText {
            get {
                return ResourceManager.GetString("deleteFile_cancelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Vous perdrez toutes les modifications de votre fichier.&quot;.
        /// </summary>
        internal static string deleteFile_confirmationDetails {
            get {
                return ResourceManager.GetString("deleteFile_confirmationDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Êtes-vous sûr(e) de vouloir supprimer ce fichier?&quot;.
        /// </summary>
        internal static string deleteFile_confirmationTitle {
            get {
                return ResourceManager.GetString("deleteFile_confirmationTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Supprimer&quot;.
        /// </summary>
        internal static string deleteFile_okText {
            get {
                return ResourceManager.GetString("deleteFile_okText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;La session a expiré.&quot;.
        /// </summary>
        internal static string error_auth_token_expired {
            get {
                return ResourceManager.GetString("error_auth_token_expired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Aucune notification n&apos;a pu être chargée&quot;.
        /// </summary>
        internal static string error_notifications_not_loaded {
            get {
                return ResourceManager.GetString("error_notifications_not_loaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Aucune question n&apos;a pu être chargée.&quot;.
        /// </summary>
        internal static string error_questions_not_loaded {
            get {
                return ResourceManager.GetString("error_questions_not_loaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Parcourir&quot;.
        /// </summary>
        internal static string filePicker_browse {
            get {
                return ResourceManager.GetString("filePicker_browse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Caméra&quot;.
        /// </summary>
        internal static string filePicker_camera {
            get {
                return ResourceManager.GetString("filePicker_camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Photos&quot;.
        /// </summary>
        internal static string filePicker_photos {
            get {
                return ResourceManager.GetString("filePicker_photos", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Choisissez une source du attachement&quot;.
        /// </summary>
        internal static string filePicker_title {
            get {
                return ResourceManager.GetString("filePicker_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Posez une question&quot;.
        /// </summary>
        internal static string home_askAnything {
            get {
                return ResourceManager.GetString("home_askAnything", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} dans un commentaire a reçu une mention&quot;.
        /// </summary>
        internal static string mention_in_comment {
            get {
                return ResourceManager.GetString("mention_in_comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} dans a question à reçu une mention&quot;.
        /// </summary>
        internal static string mention_in_question {
            get {
                return ResourceManager.GetString("mention_in_question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} dans solution à reçu une mention&quot;.
        /// </summary>
        internal static string mention_in_solution {
            get {
                return ResourceManager.GetString("mention_in_solution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Réponse&quot;.
        /// </summary>
        internal static string menuList_answer {
            get {
                return ResourceManager.GetString("menuList_answer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Évaluer&quot;.
        /// </summary>
        internal static string menuList_rate {
            get {
                return ResourceManager.GetString("menuList_rate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;ajouté sur la question&quot;.
        /// </summary>
        internal static string new_comment_to_question {
            get {
                return ResourceManager.GetString("new_comment_to_question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;ajouté à la solution&quot;.
        /// </summary>
        internal static string new_comment_to_solution {
            get {
                return ResourceManager.GetString("new_comment_to_solution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;à votre question&quot;.
        /// </summary>
        internal static string new_comment_to_your_question {
            get {
                return ResourceManager.GetString("new_comment_to_your_question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;à votre solution&quot;.
        /// </summary>
        internal static string new_comment_to_your_solution {
            get {
                return ResourceManager.GetString("new_comment_to_your_solution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;a ajouté une nouvelle question&quot;.
        /// </summary>
        internal static string new_question {
            get {
                return ResourceManager.GetString("new_question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Un utilisateur aléatoire&quot;.
        /// </summary>
        internal static string new_question_random_user {
            get {
                return ResourceManager.GetString("new_question_random_user", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;a ajouté une solution&quot;.
        /// </summary>
        internal static string new_solution {
            get {
                return ResourceManager.GetString("new_solution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;a ajoutée sur votre question&quot;.
        /// </summary>
        internal static string new_solution_to_your_question {
            get {
                return ResourceManager.GetString("new_solution_to_your_question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Félicitations ! Vous avez atteint un nouveau score &quot;.
        /// </summary>
        internal static string new_user_score_level_reached {
            get {
                return ResourceManager.GetString("new_user_score_level_reached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Pas d&apos;accès internet quant-à-présent. L&apos;application peut-être ne pas fonctionner correctement.&quot;.
        /// </summary>
        internal static string noInternet_errorMessage {
            get {
                return ResourceManager.GetString("noInternet_errorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Vous pouvez quand même soumettre vos posts.&quot;.
        /// </summary>
        internal static string noInternet_youCanStillPost {
            get {
                return ResourceManager.GetString("noInternet_youCanStillPost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} jours&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_days {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} heures&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_hours {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} minute&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_minute {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_minute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} minutes&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_minutes {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} mois&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_month {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} mois&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_months {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_months", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} secondes&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_seconds {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} année&quot;.
        /// </summary>
        internal static string notification_timeElapsedLabel_year {
            get {
                return ResourceManager.GetString("notification_timeElapsedLabel_year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Chargement...&quot;.
        /// </summary>
        internal static string notifications_loadingDialog_loadingNotifications {
            get {
                return ResourceManager.GetString("notifications_loadingDialog_loadingNotifications", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Montrer les notifications précédentes&quot;.
        /// </summary>
        internal static string notificationsPage_showPreviousNotitficationsLabel {
            get {
                return ResourceManager.GetString("notificationsPage_showPreviousNotitficationsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Impossible de se connecter sur le réseau privé, essayez avec un autre QR Code&quot;.
        /// </summary>
        internal static string private_network_connectError {
            get {
                return ResourceManager.GetString("private_network_connectError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;La version de votre server n&apos;est pas compatible avec l&apos;application, mettez à jour le server, ou téléchargez une version plus ancienne de l&apos;application&quot;.
        /// </summary>
        internal static string private_network_incompatibleError {
            get {
                return ResourceManager.GetString("private_network_incompatibleError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Lancez Velbedex sur votre appareil mobile et scannez le QR code dans &apos;Paramètres&apos;.&quot;.
        /// </summary>
        internal static string qrScanner_bottomText {
            get {
                return ResourceManager.GetString("qrScanner_bottomText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Ce Qr Code n&apos;est plus valide, merci de réessayer&quot;.
        /// </summary>
        internal static string qrScanner_expiredError {
            get {
                return ResourceManager.GetString("qrScanner_expiredError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Pointez la caméra vers le QR code situé dans le paramètre côté web.&quot;.
        /// </summary>
        internal static string qrScanner_topText {
            get {
                return ResourceManager.GetString("qrScanner_topText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a reçu une mention et est maintenant l&apos;auteur d&apos;une solution dans votre question&quot;.
        /// </summary>
        internal static string question_changed_to_solution_author {
            get {
                return ResourceManager.GetString("question_changed_to_solution_author", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Nous avons eu un problème lors de la suppression de la question. Veuillez essayer à nouveau.&quot;.
        /// </summary>
        internal static string question_error_canNotDeleteQuestion {
            get {
                return ResourceManager.GetString("question_error_canNotDeleteQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Nous avons eu un problème lors de la suppression de la solution. Veuillez essayer à nouveau.&quot;.
        /// </summary>
        internal static string question_error_canNotDeleteSolution {
            get {
                return ResourceManager.GetString("question_error_canNotDeleteSolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Nous avons eu un problème lors du chargement de la question. Veuillez essayer à nouveau.&quot;.
        /// </summary>
        internal static string question_error_canNotLoadData {
            get {
                return ResourceManager.GetString("question_error_canNotLoadData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Cette question a été transmise&quot;.
        /// </summary>
        internal static string question_forwarded {
            get {
                return ResourceManager.GetString("question_forwarded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;La question n&apos;est plus active après transfert&quot;.
        /// </summary>
        internal static string question_forwarded_inactive {
            get {
                return ResourceManager.GetString("question_forwarded_inactive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Chargement de votre question&quot;.
        /// </summary>
        internal static string question_loadingDialog_loading {
            get {
                return ResourceManager.GetString("question_loadingDialog_loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Supprimer&quot;.
        /// </summary>
        internal static string question_menu_delete {
            get {
                return ResourceManager.GetString("question_menu_delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Editer&quot;.
        /// </summary>
        internal static string question_menu_edit {
            get {
                return ResourceManager.GetString("question_menu_edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il n&apos;y a pas de réponse{0}&quot;.
        /// </summary>
        internal static string question_noSolutionsLabel {
            get {
                return ResourceManager.GetString("question_noSolutionsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Recommander un expert&quot;.
        /// </summary>
        internal static string question_recommendExpert_buttontext {
            get {
                return ResourceManager.GetString("question_recommendExpert_buttontext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Commenter&quot;.
        /// </summary>
        internal static string question_tabs_comment {
            get {
                return ResourceManager.GetString("question_tabs_comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Solution&quot;.
        /// </summary>
        internal static string question_tabs_solution {
            get {
                return ResourceManager.GetString("question_tabs_solution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Nous avons eu un problème lors de la suppresion du commentaire. Veuillez essayer à nouveau.&quot;.
        /// </summary>
        internal static string questionAndSolution_error_canNotDeleteComment {
            get {
                return ResourceManager.GetString("questionAndSolution_error_canNotDeleteComment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Voir le nouveu contenu&quot;.
        /// </summary>
        internal static string questions_see_new_content_button {
            get {
                return ResourceManager.GetString("questions_see_new_content_button", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Rechercher&quot;.
        /// </summary>
        internal static string questions_textField_placeholder {
            get {
                return ResourceManager.GetString("questions_textField_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Aucune question n&apos;a pu être trouvée&quot;.
        /// </summary>
        internal static string questionsStream_noQuestions {
            get {
                return ResourceManager.GetString("questionsStream_noQuestions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Solution&quot;.
        /// </summary>
        internal static string questionsStreem_solutionCountLabel_solution {
            get {
                return ResourceManager.GetString("questionsStreem_solutionCountLabel_solution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Solutions&quot;.
        /// </summary>
        internal static string questionsStreem_solutionCountLabel_solutions {
            get {
                return ResourceManager.GetString("questionsStreem_solutionCountLabel_solutions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Résolu&quot;.
        /// </summary>
        internal static string questionsStreem_solveQuestionLabel_text {
            get {
                return ResourceManager.GetString("questionsStreem_solveQuestionLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} jours&quot;.
        /// </summary>
        internal static string questionsStreem_timeElapsedLabel_days {
            get {
                return ResourceManager.GetString("questionsStreem_timeElapsedLabel_days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} heures&quot;.
        /// </summary>
        internal static string questionsStreem_timeElapsedLabel_hours {
            get {
                return ResourceManager.GetString("questionsStreem_timeElapsedLabel_hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} minutes&quot;.
        /// </summary>
        internal static string questionsStreem_timeElapsedLabel_minutes {
            get {
                return ResourceManager.GetString("questionsStreem_timeElapsedLabel_minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} secondes&quot;.
        /// </summary>
        internal static string questionsStreem_timeElapsedLabel_seconds {
            get {
                return ResourceManager.GetString("questionsStreem_timeElapsedLabel_seconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} semaines&quot;.
        /// </summary>
        internal static string questionsStreem_timeElapsedLabel_week {
            get {
                return ResourceManager.GetString("questionsStreem_timeElapsedLabel_week", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Il y a {0} années&quot;.
        /// </summary>
        internal static string questionsStreem_timeElapsedLabel_year {
            get {
                return ResourceManager.GetString("questionsStreem_timeElapsedLabel_year", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Vous avez déjà recommandé{0}&quot;.
        /// </summary>
        internal static string recommendExpert_alreadyRecommendedSnackbar {
            get {
                return ResourceManager.GetString("recommendExpert_alreadyRecommendedSnackbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Recommander un expert&quot;.
        /// </summary>
        internal static string recommendExpert_pageTitle {
            get {
                return ResourceManager.GetString("recommendExpert_pageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Commencez à taper un nom...&quot;.
        /// </summary>
        internal static string recommendExpert_placeholderText {
            get {
                return ResourceManager.GetString("recommendExpert_placeholderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Recommander&quot;.
        /// </summary>
        internal static string recommendExpert_recommendButtonText {
            get {
                return ResourceManager.GetString("recommendExpert_recommendButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Vous avez recommandé{0}&quot;.
        /// </summary>
        internal static string recommendExpert_successfulSnackbar {
            get {
                return ResourceManager.GetString("recommendExpert_successfulSnackbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;La recommendation a échouée{0}&quot;.
        /// </summary>
        internal static string recommendExpert_unsuccessfulSnackbar {
            get {
                return ResourceManager.GetString("recommendExpert_unsuccessfulSnackbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Sauvegarder&quot;.
        /// </summary>
        internal static string saveButton_title {
            get {
                return ResourceManager.GetString("saveButton_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Poser une question&quot;.
        /// </summary>
        internal static string search_addQuestionButton_title {
            get {
                return ResourceManager.GetString("search_addQuestionButton_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Vous ne trouvez vos réponses?&quot;.
        /// </summary>
        internal static string search_didntFfindQuestionLabel_text {
            get {
                return ResourceManager.GetString("search_didntFfindQuestionLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Décrire votre problème&quot;.
        /// </summary>
        internal static string search_textField_placeholder {
            get {
                return ResourceManager.GetString("search_textField_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Permission d&apos;accéder en mode administration refusée&quot;.
        /// </summary>
        internal static string security_adminright_refused {
            get {
                return ResourceManager.GetString("security_adminright_refused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Fermer&quot;.
        /// </summary>
        internal static string security_close {
            get {
                return ResourceManager.GetString("security_close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Permission de cryptage refusée&quot;.
        /// </summary>
        internal static string security_encryptdata_refused {
            get {
                return ResourceManager.GetString("security_encryptdata_refused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Permission de mettre à jour le mot de passe refusée&quot;.
        /// </summary>
        internal static string security_setpassword_refused {
            get {
                return ResourceManager.GetString("security_setpassword_refused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Message&quot;.
        /// </summary>
        internal static string share_messagePlaceholderText {
            get {
                return ResourceManager.GetString("share_messagePlaceholderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Partager&quot;.
        /// </summary>
        internal static string share_pageTitle {
            get {
                return ResourceManager.GetString("share_pageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Partagez cette question avec {0}&quot;.
        /// </summary>
        internal static string share_question {
            get {
                return ResourceManager.GetString("share_question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Partager cette solution avec {0}&quot;.
        /// </summary>
        internal static string share_solution {
            get {
                return ResourceManager.GetString("share_solution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Question partagée avec succès&quot;.
        /// </summary>
        internal static string share_successfullyShared {
            get {
                return ResourceManager.GetString("share_successfullyShared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Prénom, nom sur e-mail que vous souhaitez partager&quot;.
        /// </summary>
        internal static string share_userPlaceholderText {
            get {
                return ResourceManager.GetString("share_userPlaceholderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Recommander&quot;.
        /// </summary>
        internal static string shareButton_textButton {
            get {
                return ResourceManager.GetString("shareButton_textButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a reçu une mention et est maintenant 
        ///l&apos;auteur de la question.&quot;.
        /// </summary>
        internal static string solution_changed_to_question_poser {
            get {
                return ResourceManager.GetString("solution_changed_to_question_poser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a reçu une mention et est maintenant votre évaluateur &quot;.
        /// </summary>
        internal static string solution_changed_to_solution_rater {
            get {
                return ResourceManager.GetString("solution_changed_to_solution_rater", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Valider&quot;.
        /// </summary>
        internal static string solution_confirmButton_textButton {
            get {
                return ResourceManager.GetString("solution_confirmButton_textButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;postée en commentaire&quot;.
        /// </summary>
        internal static string solution_from_comment {
            get {
                return ResourceManager.GetString("solution_from_comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Supprimer&quot;.
        /// </summary>
        internal static string solution_menu_delete {
            get {
                return ResourceManager.GetString("solution_menu_delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Editer&quot;.
        /// </summary>
        internal static string solution_menu_edit {
            get {
                return ResourceManager.GetString("solution_menu_edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;évaluée&quot;.
        /// </summary>
        internal static string solution_rated {
            get {
                return ResourceManager.GetString("solution_rated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a reçu une mention et est maintenant l&apos;évaluateur de cette solution&quot;.
        /// </summary>
        internal static string solution_rated_by_question_poser {
            get {
                return ResourceManager.GetString("solution_rated_by_question_poser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Votre solution a été envoyée pour vérification.&quot;.
        /// </summary>
        internal static string solution_requestedValidation {
            get {
                return ResourceManager.GetString("solution_requestedValidation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Envoyer pour vérification&quot;.
        /// </summary>
        internal static string solution_requestVerification_textButton {
            get {
                return ResourceManager.GetString("solution_requestVerification_textButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Commentaires&quot;.
        /// </summary>
        internal static string solution_tabs_comment {
            get {
                return ResourceManager.GetString("solution_tabs_comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} Évaluations&quot;.
        /// </summary>
        internal static string solution_tabs_rates {
            get {
                return ResourceManager.GetString("solution_tabs_rates", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Afficher plus de détail..&quot;.
        /// </summary>
        internal static string solutionView_moreLabel_text {
            get {
                return ResourceManager.GetString("solutionView_moreLabel_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Texte&quot;.
        /// </summary>
        internal static string solutionView_textView_placeholder {
            get {
                return ResourceManager.GetString("solutionView_textView_placeholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Tous&quot;.
        /// </summary>
        internal static string streem_categoriesTabs_all {
            get {
                return ResourceManager.GetString("streem_categoriesTabs_all", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Suivies&quot;.
        /// </summary>
        internal static string streem_categoriesTabs_followed {
            get {
                return ResourceManager.GetString("streem_categoriesTabs_followed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Mes questions&quot;.
        /// </summary>
        internal static string streem_categoriesTabs_myQuestions {
            get {
                return ResourceManager.GetString("streem_categoriesTabs_myQuestions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Top&quot;.
        /// </summary>
        internal static string streem_categoriesTabs_trending {
            get {
                return ResourceManager.GetString("streem_categoriesTabs_trending", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Non résolu&quot;.
        /// </summary>
        internal static string streem_categoriesTabs_unsolved {
            get {
                return ResourceManager.GetString("streem_categoriesTabs_unsolved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Chargement de questions en cours&quot;.
        /// </summary>
        internal static string streem_loadingDialog_loadingQuestions {
            get {
                return ResourceManager.GetString("streem_loadingDialog_loadingQuestions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;RECOMMANDER&quot;.
        /// </summary>
        internal static string submitButton_title {
            get {
                return ResourceManager.GetString("submitButton_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Poser&quot;.
        /// </summary>
        internal static string tabBar_askTab_title {
            get {
                return ResourceManager.GetString("tabBar_askTab_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Accueil&quot;.
        /// </summary>
        internal static string tabBar_homeTab_title {
            get {
                return ResourceManager.GetString("tabBar_homeTab_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Notifications&quot;.
        /// </summary>
        internal static string tabBar_notificationsTab_title {
            get {
                return ResourceManager.GetString("tabBar_notificationsTab_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;Questions&quot;.
        /// </summary>
        internal static string tabBar_questionsTab_title {
            get {
                return ResourceManager.GetString("tabBar_questionsTab_title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;a ajouté une nouvelle question avec le tag {0} &quot;.
        /// </summary>
        internal static string tag_subscription {
            get {
                return ResourceManager.GetString("tag_subscription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a soumis {1} pour vérification &quot;.
        /// </summary>
        internal static string validation {
            get {
                return ResourceManager.GetString("validation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a reçu une mention et est maintenant un expert pour le sujet&quot;.
        /// </summary>
        internal static string validation_new_expert {
            get {
                return ResourceManager.GetString("validation_new_expert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a demandé une validation&quot;.
        /// </summary>
        internal static string validation_request {
            get {
                return ResourceManager.GetString("validation_request", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot;{0} a approuvé la solution de vérification&quot;.
        /// </summary>
        internal static string validation_to_your_question {
            get {
                return ResourceManager.GetString("validation_to_your_question", resourceCulture);
            }
        }
    }
}
