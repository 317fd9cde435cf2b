/*
 * Holds the plugin's user-interface texts as static properties and replaces them with
 * server-provided translations for the current language. Each property starts with a built-in
 * default from Strings, so usable text exists before any Load. Load fetches the dictionary for
 * CurrentLanguage and stores it in Translations. It then re-reads every property through
 * GetTranslation, passing the property's current value as the fallback. GetTranslation resolves a
 * key against Translations, first wrapping it in a prefix and a trailing constant when asked to;
 * when the key is missing and a user is signed in, it registers the fallback with the service and
 * caches it locally. All state is static and shared by every caller, so CurrentLanguage must be
 * set before Load for a language change to show.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Lanlavik.Revit.LannoVik.Services;
using Lanlavik.Revit.LannoVik.Services.Responses;

namespace Lanlavik.Revit.LannoVik
{
	public static class TranslationManager
	{
		/// <summary>
		/// Key-to-text map consulted by GetTranslation. It starts empty and is replaced wholesale
		/// by Load on a successful fetch. It grows by one entry each time GetTranslation registers
		/// a missing key or learns that the service already has it. Keys are stored in their final
		/// form, after GetTranslation has applied any prefix and trailing constant, so code that
		/// reads the map directly must use that same form. The setter is public, so outside code
		/// can swap the whole map; the properties below only reflect such a swap on the next Load.
		/// </summary>
		public static Dictionary<string, string> Translations { get; set; } = [];
		/// <summary>
		/// Language code that Load sends to the service. Setting it changes no text by itself:
		/// every property keeps its current value until Load runs again. Its default is the same
		/// constant that GetTranslation uses as the language key when it registers a new entry.
		/// </summary>
		public static string CurrentLanguage { get; set; } = Constants.EN;

		/// <summary>
		/// Each text property starts with a built-in default from Strings and has a private setter,
		/// so only Load in this class can change it. Until Load runs, callers see these defaults.
		/// Several properties share one default, as both annotator titles do here. Each is still
		/// refreshed under its own key, so their texts can differ once translations arrive.
		/// </summary>
		public static string AnnotatorFormTitle { get; private set; } = Strings.EbkpAnnotator;
		public static string AnnotatorSettingsFormTitle { get; private set; } = Strings.EbkpAnnotator;
		/// <summary>
		/// ApplicationName and RibbonPanelTitle start from the same plugin-name default but are
		/// refreshed under different keys.
		/// </summary>
		public static string ApplicationName { get; private set; } = Strings.PluginName;
		public static string ButtonApplyEbkpToFamily { get; private set; } = Strings.ButtonApplyToFamily;
		public static string ButtonApplyEbkpToInstance { get; private set; } = Strings.ButtonApplyToInstance;
		public static string ButtonBrowseTitle { get; private set; } = Strings.ButtonBrowse;
		public static string ButtonCancelTitle { get; private set; } = Strings.ButtonCancel;
		public static string ButtonCategorizeAll { get; private set; } = Strings.ButtonCategorizeAll;
		public static string ButtonCategorizeCustomSelection { get; private set; } = Strings.ButtonCategorizeCustomSelection;
		public static string ButtonColorizeTitle { get; private set; } = Strings.ButtonColorize;
		public static string ButtonCreatePositionTitle { get; private set; } = Strings.ButtonCreatePosition;
		public static string ButtonDeletePositionTitle { get; private set; } = Strings.ButtonDeletePosition;
		public static string ButtonEbkpAnnotatorTitle { get; private set; } = Strings.EbkpAnnotator;
		public static string ButtonEbkpAnnotatorToolTip { get; private set; } = Strings.ButtonEbkpAnnotatorToolTip;
		public static string ButtonEbkpGuideTitle { get; private set; } = Strings.ButtonEbkpGuide;
		public static string ButtonEbkpGuideToolTip { get; private set; } = Strings.ButtonEbkpGuideToolTip;
		public static string ButtonEditPositionTitle { get; private set; } = Strings.ButtonEditPosition;
		public static string ButtonEnlistPositionTitle { get; private set; } = Strings.ButtonEnlistPosition;
		public static string ButtonExportTitle { get; private set; } = Strings.Export;
		public static string ExportResultsFormTitle { get; private set; } = Strings.ExportResults;
		public static string ButtonFinishAnnotationTitle { get; private set; } = Strings.ButtonFinishAnnotating;
		public static string ButtonFinishExportTitle { get; private set; } = Strings.ButtonFinishExport;
		public static string ButtonHelpTitle { get; private set; } = Strings.ButtonHelp;
		public static string ButtonHelpToolTip { get; private set; } = Strings.ButtonHelpToolTip;
		public static string ButtonCheckEbkpInModel { get; private set; } = Strings.ButtonCheckEbkpInModel;
		public static string ButtonIfcExportTitle { get; private set; } = Strings.ButtonIfcExport;
		public static string ButtonIfcExportToolTip { get; private set; } = Strings.ButtonIfcExportToolTip;
		public static string ButtonInfoTitle { get; private set; } = Strings.ButtonInfo;
		public static string ButtonInfoToolTip { get; private set; } = Strings.ButtonInfoToolTip;
		/// <summary>
		/// The license and settings buttons default to short Strings variants, and the settings
		/// form title declared further down reuses the same short settings text.
		/// </summary>
		public static string ButtonLicenseTitle { get; private set; } = Strings.ButtonLicenseShort;
		public static string ButtonLicenseToolTip { get; private set; } = Strings.ButtonLicenseToolTip;
		public static string ButtonLoginTitle { get; private set; } = Strings.ButtonLogin;
		public static string ButtonLoginToolTip { get; private set; } = Strings.ButtonLoginToolTip;
		public static string ButtonLogoutTitle { get; private set; } = Strings.ButtonLogout;
		public static string ButtonLogoutToolTip { get; private set; } = Strings.ButtonLogoutToolTip;
		public static string ButtonNewPositionTitle { get; private set; } = Strings.ButtonNewPosition;
		public static string ButtonSavePositionTitle { get; private set; } = Strings.ButtonSavePosition;
		public static string ButtonSaveSettings { get; private set; } = Strings.ButtonSaveSettings;
		public static string ButtonSaveReportTitle { get; private set; } = Strings.ButtonSaveReport;
		public static string ButtonSettingsTitle { get; private set; } = Strings.SettingsTitleShort;
		public static string ButtonSettingsToolTip { get; private set; } = Strings.ButtonSettingsToolTip;
		public static string ButtonUpdatePositionTitle { get; private set; } = Strings.ButtonUpdatePosition;
		public static string ButtonVisualizeTitle { get; private set; } = Strings.ButtonVisualize;
		public static string ButtonVisualizeToolTip { get; private set; } = Strings.ButtonVisualizeToolTip;
		/// <summary>
		/// Shares its default with ButtonHelpTitle and is refreshed in Load under the very same
		/// key, so after Load both usually carry the same text.
		/// </summary>
		public static string HelpFormTitle { get; private set; } = Strings.ButtonHelp;
		public static string HelpSectionContentsTitle { get; private set; } = Strings.HelpSectionContents;
		public static string HelpSectionHowToUseTitle { get; private set; } = Strings.HelpSectionHowToUse;
		public static string HelpSectionInstallationTitle { get; private set; } = Strings.HelpSectionInstallation;
		public static string HelpSectionQuickStartTitle { get; private set; } = Strings.HelpSectionQuickStart;
		public static string HelpSectionTipsAndTricksTitle { get; private set; } = Strings.HelpSectionTipsAndTricks;
		public static string CheckboxOnlyNotAnnotated { get; private set; } = Strings.OnlyUnmarkedElements;
		public static string CheckboxIsolateFamilyInstances { get; private set; } = Strings.IsolateFamilyInstances;
		/// <summary>
		/// Same default as ButtonIfcExportTitle, but Load refreshes it under its own ifc key, so
		/// the dialog title and the button caption can be translated separately.
		/// </summary>
		public static string IfcExportDialogTitle { get; private set; } = Strings.ButtonIfcExport;
		public static string LabelAction { get; private set; } = Strings.LabelAction;
		public static string LabelAnnotationMissing { get; private set; } = Strings.LabelAnnotationMissing;
		public static string LabelAnnotationMissingDescription { get; private set; } = Strings.LabelAnnotationMissing;
		public static string LabelCategory { get; private set; } = Strings.LabelCategory;
		public static string LabelConfirm { get; private set; } = Strings.LabelConfirm;
		public static string LabelCustom { get; private set; } = Strings.LabelCustom;
		public static string LabelDescription { get; private set; } = Strings.LabelDescription;
		public static string LabelEbkpDescription { get; private set; } = Strings.LabelEbkpDescription;
		public static string LabelEbkpDescriptionUnknown { get; private set; } = Strings.LabelEbkpDescriptionUnknown;
		public static string LabelEbkpNumber { get; private set; } = Strings.LabelEbkpNumber;
		public static string LabelEdition { get; private set; } = Strings.LabelEdition;
		public static string LabelEditionDate { get; private set; } = Strings.LabelEditionDate;
		public static string LabelEditionDateRevision { get; private set; } = Strings.LabelEditionDateRevision;
		public static string LabelElement { get; private set; } = Strings.LabelElement;
		public static string LabelElementGroup { get; private set; } = Strings.LabelElementGroup;
		public static string LabelExportAs { get; private set; } = Strings.LabelExportAs;
		public static string LabelFamily { get; private set; } = Strings.LabelFamily;
		/// <summary>
		/// Starts from the same Strings text as LabelFamily, and Load refreshes it under a separate
		/// key. An untranslated family-name label therefore reads exactly like the family label.
		/// </summary>
		public static string LabelFamilyName { get; private set; } = Strings.LabelFamily;
		public static string LabelFilter { get; private set; } = Strings.LabelFilter;
		public static string LabelIfcValidationRule { get; private set; } = Strings.LabelIfcValidationRule;
		public static string LabelInstance { get; private set; } = Strings.LabelInstance;
		public static string LabelInstances { get; private set; } = Strings.LabelInstances;
		public static string LabelInstanceName { get; private set; } = Strings.LabelInstanceName;
		public static string LabelLast { get; private set; } = Strings.LabelLast;
		public static string LabelMainGroup { get; private set; } = Strings.LabelMainGroup;
		/// <summary>
		/// The property name and its Strings default name differ (LabelMixedValues versus
		/// LabelMixed). Load looks it up under a key in the labels namespace.
		/// </summary>
		public static string LabelMixedValues { get; private set; } = Strings.LabelMixed;
		public static string LabelNewEbkpNumber { get; private set; } = Strings.LabelNewEbkpNumber;
		public static string LabelNoEditions { get; private set; } = Strings.LabelNoEditionsAvailable;
		public static string LabelNoRevisions { get; private set; } = Strings.LabelNoRevisionsAvailable;
		public static string LabelNotSet { get; private set; } = Strings.LabelNotSet;
		public static string LabelOverallProgress { get; private set; } = Strings.LabelOverallProgress;
		public static string LabelPluginLanguage { get; private set; } = Strings.LabelPluginLanguage;
		public static string LabelSearchResults { get; private set; } = Strings.LabelSearchResults;
		/// <summary>
		/// The four segment labels are refreshed from keys naming the element, main group, sub
		/// element and sub group segments, in that order, so segment 1 is the element segment and
		/// segment 4 the sub group segment.
		/// </summary>
		public static string LabelSegment1 { get; private set; } = Strings.LabelSegment1;
		public static string LabelSegment2 { get; private set; } = Strings.LabelSegment2;
		public static string LabelSegment3 { get; private set; } = Strings.LabelSegment3;
		public static string LabelSegment4 { get; private set; } = Strings.LabelSegment4;
		public static string LabelService { get; private set; } = Strings.LabelService;
		public static string LabelStatus { get; private set; } = Strings.LabelStatus;
		public static string LabelSubElement { get; private set; } = Strings.LabelSubElement;
		public static string LabelSuggestions { get; private set; } = Strings.LabelSuggestions;
		/// <summary>
		/// The four language names are the only properties Load fetches with prefixing turned off,
		/// so their keys reach the map exactly as written.
		/// </summary>
		public static string LanguageEN { get; private set; } = Strings.English;
		public static string LanguageDE { get; private set; } = Strings.German;
		public static string LanguageFR { get; private set; } = Strings.French;
		public static string LanguageIT { get; private set; } = Strings.Italian;
		public static string MessageAnnotationProcessComplete { get; private set; } = Strings.MessageAnnotationProcessComplete;
		public static string MessageAuthenticationExpired { get; private set; } = Strings.MessageAuthenticationExpired;
		public static string MessageAutodeskAuthenticationRevoked { get; private set; } = Strings.MessageAutodeskAuthenticationRevoked;
		public static string MessageNoListings { get; private set; } = Strings.MessageNoListings;
		public static string MessageNoListingsTitle { get; private set; } = Strings.MessageNoListingsTitle;
		public static string MessagePageNotAvailable { get; private set; } = Strings.MessagePageNotAvailable;
		public static string MessagePageNotAvailableBody { get; private set; } = Strings.MessagePageNotAvailableBody;
		/// <summary>
		/// Progress texts such as this one are refreshed in Load under annotator keys that start
		/// with a status wording rather than a message wording.
		/// </summary>
		public static string MessageBuildingAnnotationSchemaInProgress { get; private set; } = Strings.MessageBuildingAnnotationSchemaInProgress;
		public static string MessageCannotDetermineEbkpRevision { get; private set; } = Strings.MessageCannotDetermineEbkpRevision;
		public static string MessagePostExportAttributeNotValid { get; private set; } = Strings.MessagePostExportAttributeNotValid;
		public static string MessagePostExportEbkpDoesNotExist { get; private set; } = Strings.MessagePostExportEbkpDoesNotExist;
		public static string MessagePostExportEbkpDescriptionDoesNotMatch { get; private set; } = Strings.MessagePostExportEbkpDescriptionDoesNotMatch;
		public static string MessageClearAnnotationsConfirmation { get; private set; } = Strings.MessageClearAnnotationsConfirmation;
		public static string MessageClearAnnotationsSuccess { get; private set; } = Strings.MessageClearAnnotationsSuccess;
		public static string MessageLanlavikIntermediateApiIsDown { get; private set; } = Strings.MessageLanlavikIntermediateApiIsDown;
		public static string MessageCurrentInstanceNotAnnotated { get; private set; } = Strings.MessageCurrentInstanceNotAnnotated;
		public static string MessageCurrentTypeNotAnnotated { get; private set; } = Strings.MessageCurrentTypeNotAnnotated;
		public static string MessageCustomMappingAlreadyExists { get; private set; } = Strings.MessageCustomMappingAlreadyExists;
		public static string MessageCustomPositionAlreadyExists { get; private set; } = Strings.MessageCustomPositionAlreadyExists;
		public static string MessageCustomPositionDeleteFailed { get; private set; } = Strings.MessageCustomPositionDeleteFailed;
		public static string MessageCustomPositionUpdateFailed { get; private set; } = Strings.MessageCustomPositionUpdateFailed;
		public static string MessageDeleteCustomMappingFailed { get; private set; } = Strings.MessageDeleteCustomMappingFailed;
		public static string MessageElementsAreOwnedConfirmation { get; private set; } = Strings.MessageElementsAreOwnedConfirmation;
		public static string MessageElementsAreOwnedError { get; private set; } = Strings.MessageElementsAreOwnedError;
		public static string MessageElementsCannotBeAnnotated { get; private set; } = Strings.MessageElementsCannotBeAnnotated;
		public static string MessageElementIsOwnedError { get; private set; } = Strings.MessageElementIsOwnedError;
		public static string MessageExportMissingAnnotations { get; private set; } = Strings.MessageExportMissingAnnotations;
		public static string MessageFinishExportConfirmation { get; private set; } = Strings.MessageFinishExportConfirmation;
		public static string MessageIfcExportFinished { get; private set; } = Strings.MessageIfcExportFinished;
		public static string MessageIfcExportErrors { get; private set; } = Strings.MessageIfcExportErrors;
		public static string MessageIfcExportFailed { get; private set; } = Strings.MessageIfcExportFailed;
		public static string MessageIfcExportInProgress { get; private set; } = Strings.MessageIfcExportInProgress;
		public static string MessageIfcExportPublishFailed { get; private set; } = Strings.MessageIfcExportPublishFailed;
		public static string MessageInternetConnectionNotAvailable { get; private set; } = Strings.MessageInternetConnectionNotAvailable;
		public static string MessageIncompleteAccount { get; private set; } = Strings.MessageIncompleteAccount;
		public static string MessageInvalidAccount { get; private set; } = Strings.MessageInvalidAccount;
		public static string MessageIsolationFailed { get; private set; } = Strings.MessageIsolationFailed;
		public static string MessageIsolationModeExitFailed { get; private set; } = Strings.MessageIsolationModeExitFailed;
		public static string MessageIsolationNotPossible { get; private set; } = Strings.MessageIsolationNotPossible;
		public static string MessageLoginSuccessful { get; private set; } = Strings.MessageLoginSuccessful;
		public static string MessageLogoutSuccessful { get; private set; } = Strings.MessageLogoutSuccessful;
		public static string MessageLicenseCreationFailed { get; private set; } = Strings.MessageLicenseCreationFailed;
		public static string MessageLicenseChecking { get; private set; } = Strings.MessageLicenseChecking;
		public static string MessageLicenseMissing { get; private set; } = Strings.MessageLicenseMissing;
		public static string MessageLicenseNoSlotsLeft { get; private set; } = Strings.MessageLicenseNoSlotsLeft;
		public static string MessageLicenseRevoked { get; private set; } = Strings.MessageLicenseRevoked;
		public static string MessageLicenseValidationFailed { get; private set; } = Strings.MessageLicenseValidationFailed;
		public static string MessageModelNotAnnotated { get; private set; } = Strings.MessageModelNotAnnotated;
		public static string MessageNewVersionAvailable { get; private set; } = Strings.MessageNewVersionAvailable;
		public static string MessageNoActiveView { get; private set; } = Strings.MessageNoActiveView;
		public static string MessageNoElementsSelected { get; private set; } = Strings.MessageNoElementsSelected;
		public static string MessageNoServiceSelected { get; private set; } = Strings.MessageNoServiceSelected;
		public static string MessagePleaseWait { get; private set; } = Strings.MessagePleaseWait;
		public static string MessagePositionDescriptionInvalidLength { get; private set; } = Strings.MessagePositionDescriptionInvalidLength;
		public static string MessagePositionDescriptionIsEmpty { get; private set; } = Strings.MessagePositionDescriptionIsEmpty;
		public static string MessagePositionDeleteConfirmation { get; private set; } = Strings.MessagePositionDeleteConfirmation;
		public static string MessagePostExportCheckError { get; private set; } = Strings.MessagePostExportCheckError;
		public static string MessagePreExportServiceNotValid { get; private set; } = Strings.MessagePreExportServiceNotValid;
		public static string MessagePreExportEditionNotValid { get; private set; } = Strings.MessagePreExportEditionNotValid;
		public static string MessagePreExportEditionDateNotValid { get; private set; } = Strings.MessagePreExportEditionDateNotValid;
		public static string MessagePreExportCategoryNotValid { get; private set; } = Strings.MessagePreExportCategoryNotValid;
		public static string MessagePreExportCodeNotValid { get; private set; } = Strings.MessagePreExportCodeNotValid;
		public static string MessagePreExportDescriptionNotValid { get; private set; } = Strings.MessagePreExportDescriptionNotValid;
		public static string MessagePreExportValidationFailed { get; private set; } = Strings.MessagePreExportValidationFailed;
		public static string MessageRefineSearch { get; private set; } = Strings.MessageRefineSearch;
		public static string MessageCadHostVersionOutdated { get; private set; } = Strings.MessageCadHostVersionOutdated;
		public static string MessageServiceNotSpecified { get; private set; } = Strings.MessageServiceNotSpecified;
		public static string MessageTooManyResults { get; private set; } = Strings.MessageTooManyResults;
		/// <summary>
		/// From here on, several properties carry a Message prefix that their Strings default
		/// lacks, for example this one and the persist, search, switch, synchronize, validating and
		/// worksharing texts. When you trace a text, search for both names.
		/// </summary>
		public static string MessageUnableToActivate3DView { get; private set; } = Strings.CannotActivate3DView;
		public static string MessageUnableToAnnotateInstance { get; private set; } = Strings.MessageUnableToAnnotateInstance;
		public static string MessageUnableToAnnotateType { get; private set; } = Strings.MessageUnableToAnnotateType;
		public static string MessageUnableToAuthorizeRequest { get; private set; } = Strings.MessageUnableToAuthorizeRequest;
		public static string MessageUnableToCalculateLicense { get; private set; } = Strings.MessageUnableToCalculateLicense;
		public static string MessageUnableToConsumeLicense { get; private set; } = Strings.MessageUnableToConsumeLicense;
		public static string MessageUnableToCreateCustomMapping { get; private set; } = Strings.MessageUnableToCreateCustomMapping;
		public static string MessageUnableToCreateCustomPosition { get; private set; } = Strings.MessageUnableToCreateCustomPosition;
		public static string MessageUnableToLaunchEbkpAnnotator { get; private set; } = Strings.MessageUnableToLaunchEbkpAnnotator;
		public static string MessageUnableToLaunchEbkpVisualizer { get; private set; } = Strings.MessageUnableToLaunchEbkpVisualizer;
		public static string MessageUnableToLaunchEbkpManager { get; private set; } = Strings.MessageUnableToLaunchEbkpManager;
		public static string MessageUnableToLoadLanguages { get; private set; } = Strings.MessageUnableToLoadLanguages;
		public static string MessageUnableToLoadLevel4Positions { get; private set; } = Strings.MessageUnableToLoadLevel4Positions;
		public static string MessageUnableToLoadTranslations { get; private set; } = Strings.MessageUnableToLoadTranslations;
		public static string MessageUnableToLogin { get; private set; } = Strings.MessageUnableToLogin;
		public static string MessageUnableToRegister { get; private set; } = Strings.MessageUnableToRegister;
		public static string MessageUnableToReleaseCustomerLicense { get; private set; } = Strings.MessageUnableToReleaseCustomerLicense;
		public static string MessageUnableToRetrieveArticles { get; private set; } = Strings.MessageUnableToRetrieveArticles;
		public static string MessageUnableToRetrieveCatalog { get; private set; } = Strings.MessageUnableToRetrieveCatalog;
		public static string MessageUnableToRetrieveMapping { get; private set; } = Strings.MessageUnableToRetrieveMapping;
		public static string MessageUnableToRetrieveServices { get; private set; } = Strings.MessageUnableToRetrieveServices;
		public static string MessageUnableToRetrievePositionData { get; private set; } = Strings.MessageUnableToRetrievePositionData;
		public static string MessageUnableToRetrieveUserInfo { get; private set; } = Strings.MessageUnableToRetrieveUserInfo;
		public static string MessageUnableToPersistRegistrationInfo { get; private set; } = Strings.UnableToPersistRegistrationInfo;
		public static string MessageUnableToSaveLanguagePreferences { get; private set; } = Strings.MessageUnableToSaveLanguagePreferences;
		public static string MessageUnableToSearchPositions { get; private set; } = Strings.UnableToSearchPositions;
		public static string MessageUnableToSwitch3DViewExport { get; private set; } = Strings.UnableToSwitch3DViewExport;
		public static string MessageUnableToSwitch3DViewForObserve { get; private set; } = Strings.UnableToSwitch3DViewForObserve;
		public static string MessageUnableToSynchronizeCustomerData { get; private set; } = Strings.UnableToSynchronizeCustomerData;
		public static string MessageValidatingEbkpAnnotationsInProgress { get; private set; } = Strings.MessageValidatingEbkpAnnotationsInProgress;
		public static string MessageValidatingExportedIfcFileInProgress { get; private set; } = Strings.ValidatingExportedIfcFile;
		public static string MessageWorksharingNotSupported { get; private set; } = Strings.WorksharingNotSupported;
		public static string PageAboutApplicationTitle { get; private set; } = Strings.PageAboutApplicationTitle;
		public static string PositionSelectorDialogTitle { get; private set; } = Strings.PositionSelectorDialogTitle;
		public static string ProgressFormTitle { get; private set; } = Strings.ProgressTitle;
		/// <summary>
		/// RibbonPanelTitle shares the plugin-name default with ApplicationName, and
		/// SettingsFormTitle shares its default with ButtonSettingsTitle. Each pair is refreshed
		/// under different keys.
		/// </summary>
		public static string RibbonPanelTitle { get; private set; } = Strings.PluginName;
		public static string SettingsFormTitle { get; private set; } = Strings.SettingsTitleShort;
		/// <summary>
		/// Computed on every read rather than stored. It looks up the text for the constant key,
		/// with a built-in fallback, and appends a space and the year from the local clock at the
		/// moment of reading. Because it goes through GetTranslation, merely reading it can
		/// register its key with the service when the key is missing and a user is signed in. The
		/// discarded read near the end of Load has only that effect.
		/// </summary>
		public static string ProgrammedBy => $"{GetTranslation(Constants.ProgrammedBy, Strings.EbkpNorbeRelSarl)} {DateTime.Now.Year}";

		/// <summary>
		/// Refreshes every text property and returns true only when a fresh dictionary was fetched.
		/// With skip set, no fetch is made and the result is false, but the properties are still
		/// recomputed from whatever Translations already holds, falling back to their current
		/// values. After a failed fetch the error is shown, Translations keeps its previous
		/// content, the result is false, and the properties are recomputed the same way. On every
		/// path, GetTranslation may still contact the service for keys missing from the map.
		/// </summary>
		public static bool Load(bool skip = false)
		{
			// Stays false unless the fetch below succeeds, so the caller cannot tell a skipped
			// fetch from a failed one by the return value.
			var result = false;

			// skip suppresses only the fetch. Every assignment after this block runs in both
			// cases, which lets a caller re-apply the current map without a request.
			if (!skip)
			{
				// The request uses CurrentLanguage as it stands at this moment. Assign the new
				// language before calling Load, or the old language is fetched again.
				var response = Application.LanlavikService.GetTranslations(CurrentLanguage);
				
				// The Success flag alone decides both the returned result and whether the map is
				// replaced.
				if (response.Success)
				{
					// The map is swapped before any property is recomputed. If this assignment
					// moved after the property refresh, every property would resolve against the
					// old map. Entries that GetTranslation had added to the previous map are
					// dropped along with it.
					Translations = response.Translations;
					result = true;
				}
				else
				{
					// After the error is reported, the refresh below runs against the map as it
					// was before this call, which is still empty on a first run.
					response.ShowError();
				}
			}

			// Each property is re-read through GetTranslation with its own current value as the
			// fallback. If the key is present, the map text wins. If it is absent, the property
			// keeps its current value, which after an earlier Load may be text from that run
			// rather than the Strings default. With a signed-in user, an absent key also triggers
			// a registration request that carries that current value. The fallback is never null,
			// so GetTranslation returns either a map value or the fallback; that is why each line
			// uses the null-forgiving operator.
			AnnotatorFormTitle = GetTranslation("annotator.annotationFormTitle", AnnotatorFormTitle)!;
			AnnotatorSettingsFormTitle = GetTranslation("annotator.annotatorSettingsFormTitle", AnnotatorSettingsFormTitle)!;
			ApplicationName = GetTranslation("general.appName", ApplicationName)!;
			ButtonApplyEbkpToFamily = GetTranslation("general.AssignToFamily", ButtonApplyEbkpToFamily)!;
			ButtonApplyEbkpToInstance = GetTranslation("general.AssignToInstance", ButtonApplyEbkpToInstance)!;
			ButtonBrowseTitle = GetTranslation("general.bttnBrowse", ButtonBrowseTitle)!;
			ButtonCancelTitle = GetTranslation("general.bttnCancel", ButtonCancelTitle)!;
			// Namespaces such as general, annotator, unifier, export, help, ifc, checkbox and
			// about are part of the key text itself. GetTranslation adds only its prefix and
			// trailing constant around them.
			ButtonCategorizeAll = GetTranslation("annotator.categorizeAll", ButtonCategorizeAll)!;
			ButtonCategorizeCustomSelection = GetTranslation("annotator.categorizeCustomSelection", ButtonCategorizeCustomSelection)!;
			ButtonColorizeTitle = GetTranslation("annotator.bttnColorize", ButtonColorizeTitle)!;
			ButtonCreatePositionTitle = GetTranslation("general.bttnCreatePosition", ButtonCreatePositionTitle)!;
			ButtonDeletePositionTitle = GetTranslation("general.bttnDeletePosition", ButtonDeletePositionTitle)!;
			ButtonEbkpAnnotatorTitle = GetTranslation("general.btnEbkpAnnotator", ButtonEbkpAnnotatorTitle)!;
			ButtonEbkpAnnotatorToolTip = GetTranslation("general.btnEbkpAnnotatorToolTip", ButtonEbkpAnnotatorToolTip)!;
			ButtonEbkpGuideTitle = GetTranslation("general.bttnGuide", ButtonEbkpGuideTitle)!;
			ButtonEbkpGuideToolTip = GetTranslation("general.bttnGuideToolTip", ButtonEbkpGuideToolTip)!;
			ButtonEditPositionTitle = GetTranslation("general.bttnEditPosition", ButtonEditPositionTitle)!;
			ButtonEnlistPositionTitle = GetTranslation("general.bttnEnlistPosition", ButtonEnlistPositionTitle)!;
			ButtonExportTitle = GetTranslation("unifier.bttnExport", ButtonExportTitle)!;
			ExportResultsFormTitle = GetTranslation("export.exportFormTitle", ExportResultsFormTitle)!;
			ButtonFinishAnnotationTitle = GetTranslation("annotator.finishAnnotation", ButtonFinishAnnotationTitle)!;
			ButtonFinishExportTitle = GetTranslation("export.finishExport", ButtonFinishExportTitle)!;
			ButtonHelpTitle = GetTranslation("general.bttnHelp", ButtonHelpTitle)!;
			ButtonHelpToolTip = GetTranslation("general.bttnHelpToolTip", ButtonHelpToolTip)!;
			ButtonCheckEbkpInModel = GetTranslation("annotator.checkEbkpInModel", ButtonCheckEbkpInModel)!;
			ButtonIfcExportTitle = GetTranslation("general.bttnExportIfc", ButtonIfcExportTitle)!;
			ButtonIfcExportToolTip = GetTranslation("general.bttnExportIfcToolTip", ButtonIfcExportToolTip)!;
			ButtonInfoTitle = GetTranslation("general.bttnInfo", ButtonInfoTitle)!;
			ButtonInfoToolTip = GetTranslation("general.bttnInfoToolTip", ButtonInfoToolTip)!;
			ButtonLicenseTitle = GetTranslation("general.bttnLicense", ButtonLicenseTitle)!;
			ButtonLicenseToolTip = GetTranslation("general.bttnLicenseToolTip", ButtonLicenseToolTip)!;
			ButtonLoginTitle = GetTranslation("general.bttnLogin", ButtonLoginTitle)!;
			ButtonLoginToolTip = GetTranslation("general.bttnLoginToolTip", ButtonLoginToolTip)!;
			ButtonLogoutTitle = GetTranslation("general.bttnLogout", ButtonLogoutTitle)!;
			ButtonLogoutToolTip = GetTranslation("general.bttnLogoutToolTip", ButtonLogoutToolTip)!;
			ButtonNewPositionTitle = GetTranslation("general.bttnNewPosition", ButtonNewPositionTitle)!;
			ButtonSavePositionTitle = GetTranslation("general.bttnSavePosition", ButtonSavePositionTitle)!;
			ButtonSaveSettings = GetTranslation("general.saveSettings", ButtonSaveSettings)!;
			ButtonSaveReportTitle = GetTranslation("export.bttnSaveReport", ButtonSaveReportTitle)!;
			ButtonSettingsTitle = GetTranslation("general.bttnSettings", ButtonSettingsTitle)!;
			ButtonSettingsToolTip = GetTranslation("general.bttnSettingsToolTip", ButtonSettingsToolTip)!;
			ButtonUpdatePositionTitle = GetTranslation("general.bttnUpdatePosition", ButtonUpdatePositionTitle)!;
			ButtonVisualizeTitle = GetTranslation("general.btnVisualize", ButtonVisualizeTitle)!;
			ButtonVisualizeToolTip = GetTranslation("general.btnVisualizeToolTip", ButtonVisualizeToolTip)!;
			// Uses the same key as ButtonHelpTitle above. If that earlier call registered the key
			// or cached it after an already-exists reply, the map now holds ButtonHelpTitle's
			// fallback under that key. This property then takes that text instead of keeping its
			// own value.
			HelpFormTitle = GetTranslation("general.bttnHelp", HelpFormTitle)!;
			HelpSectionContentsTitle = GetTranslation("help.helpSectionContents", HelpSectionContentsTitle)!;
			HelpSectionHowToUseTitle = GetTranslation("help.helpSectionHowToUse", HelpSectionHowToUseTitle)!;
			HelpSectionInstallationTitle = GetTranslation("help.helpSectionInstallation", HelpSectionInstallationTitle)!;
			HelpSectionQuickStartTitle = GetTranslation("help.helpSectionQuickStart", HelpSectionQuickStartTitle)!;
			HelpSectionTipsAndTricksTitle = GetTranslation("help.helpSectionTipsAndTricks", HelpSectionTipsAndTricksTitle)!;
			CheckboxOnlyNotAnnotated = GetTranslation("checkbox.chkOnlyNotAnnotated", CheckboxOnlyNotAnnotated)!;
			CheckboxIsolateFamilyInstances = GetTranslation("checkbox.chkIsolateFamilyInstances", CheckboxIsolateFamilyInstances)!;
			IfcExportDialogTitle = GetTranslation("ifc.ifcExportDialogTitle", IfcExportDialogTitle)!;
			LabelAction = GetTranslation("general.LabelAction", LabelAction)!;
			LabelAnnotationMissing = GetTranslation("unifier.lblAnnotationMissing", LabelAnnotationMissing)!;
			LabelAnnotationMissingDescription = GetTranslation("unifier.lblAnnotationMissingDescription", LabelAnnotationMissing)!;
			LabelCategory = GetTranslation("general.LabelCategory", LabelCategory)!;
			LabelConfirm = GetTranslation("annotator.LabelConfirm", LabelConfirm)!;
			LabelCustom = GetTranslation("annotator.LabelCustom", LabelCustom)!;
			LabelDescription = GetTranslation("general.LabelDescription", LabelDescription)!;
			LabelEbkpDescription = GetTranslation("general.LabelEbkpDescription", LabelEbkpDescription)!;
			LabelEbkpDescriptionUnknown = GetTranslation("general.lblEbkpDescriptionUnknown", LabelEbkpDescriptionUnknown)!;
			LabelEbkpNumber = GetTranslation("general.LabelEbkpNumber", LabelEbkpNumber)!;
			LabelEdition = GetTranslation("general.LabelEdition", LabelEdition)!;
			LabelEditionDate = GetTranslation("general.LabelEditionDate", LabelEditionDate)!;
			LabelEditionDateRevision = GetTranslation("general.LabelEditionDateRevision", LabelEditionDateRevision)!;
			LabelElement = GetTranslation("unifier.lblElement", LabelElement)!;
			LabelElementGroup = GetTranslation("unifier.LabelElementGroup", LabelElementGroup)!;
			LabelExportAs = GetTranslation("export.LabelExportAs", LabelExportAs)!;
			LabelFamily = GetTranslation("general.LabelFamily", LabelFamily)!;
			// Falls back to its own current value, which before any translation equals
			// LabelFamily's default. The family-name label therefore matches the family label
			// until a translation for this key arrives.
			LabelFamilyName = GetTranslation("unifier.lblFamilyName", LabelFamilyName)!;
			LabelFilter = GetTranslation("general.LabelFilter", LabelFilter)!;
			LabelIfcValidationRule = GetTranslation("annotator.LabelIfcValidationRule", LabelIfcValidationRule)!;
			LabelInstance = GetTranslation("unifier.LabelInstance", LabelInstance)!;
			LabelInstances = GetTranslation("general.LabelInstances", LabelInstances)!;
			LabelInstanceName = GetTranslation("unifier.lblInstanceName", LabelInstanceName)!;
			LabelLast = GetTranslation("export.LabelLast", LabelLast)!;
			LabelMainGroup = GetTranslation("unifier.LabelMainGroup", LabelMainGroup)!;
			LabelMixedValues = GetTranslation("labels.LabelMixed", LabelMixedValues)!;
			LabelNewEbkpNumber = GetTranslation("unifier.LabelNewEbkpNumber", LabelNewEbkpNumber)!;
			LabelNoEditions = GetTranslation("help.LabelNoEditionsAvailable", LabelNoEditions)!;
			LabelNoRevisions = GetTranslation("help.LabelNoRevisionsAvailable", LabelNoRevisions)!;
			LabelNotSet = GetTranslation("unifier.LabelNotSet", LabelNotSet)!;
			LabelOverallProgress = GetTranslation("unifier.lblOverallProgress", LabelOverallProgress)!;
			LabelPluginLanguage = GetTranslation("general.LabelPluginLanguage", LabelPluginLanguage)!;
			LabelSearchResults = GetTranslation("general.LabelSearchResults", LabelSearchResults)!;
			LabelSegment1 = GetTranslation("unifier.lblElementSegment", LabelSegment1)!;
			LabelSegment2 = GetTranslation("unifier.lblMainGroupSegment", LabelSegment2)!;
			LabelSegment3 = GetTranslation("unifier.lblSubElementSegment", LabelSegment3)!;
			LabelSegment4 = GetTranslation("unifier.lblSubGroupSegment", LabelSegment4)!;
			LabelService = GetTranslation("unifier.LabelService", LabelService)!;
			LabelStatus = GetTranslation("unifier.lblStatus", LabelStatus)!;
			LabelSubElement = GetTranslation("unifier.lblSubElement", LabelSubElement)!;
			LabelSuggestions = GetTranslation("unifier.lblSuggestions", LabelSuggestions)!;
			// Prefixing is off, so these four keys are looked up and, if missing, registered
			// exactly as written. A language name missing from the map keeps its current value.
			LanguageEN = GetTranslation("help.LanguageEN", LanguageEN, false)!;
			LanguageDE = GetTranslation("help.LanguageDE", LanguageDE, false)!;
			LanguageFR = GetTranslation("help.LanguageFR", LanguageFR, false)!;
			LanguageIT = GetTranslation("help.LanguageIT", LanguageIT, false)!;
			// The message assignments run in a different order from their declarations. Only
			// assignments that share a key depend on each other's order, as the help title above
			// does. Each of the rest depends only on its own key and its own current value.
			MessageAnnotationProcessComplete = GetTranslation("annotator.messageAnnotationProcessComplete", MessageAnnotationProcessComplete)!;
			MessageAuthenticationExpired = GetTranslation("annotator.messageAuthenticationExpired", MessageAuthenticationExpired)!;
			MessageAutodeskAuthenticationRevoked = GetTranslation("general.messageAutodeskAuthenticationRevoked", MessageAutodeskAuthenticationRevoked)!;
			MessageNoListings = GetTranslation("general.messageNoListings", MessageNoListings)!;
			MessageNoListingsTitle = GetTranslation("general.messageNoListingsTitle", MessageNoListingsTitle)!;
			MessagePageNotAvailable = GetTranslation("general.messagePageNotAvailable", MessagePageNotAvailable)!;
			MessagePageNotAvailableBody = GetTranslation("general.messagePageNotAvailableBody", MessagePageNotAvailableBody)!;
			MessageBuildingAnnotationSchemaInProgress = GetTranslation("annotator.statusBuildingAnnotationSchema", MessageBuildingAnnotationSchemaInProgress)!;
			MessageCannotDetermineEbkpRevision = GetTranslation("annotator.messageCannotDetermineEbkpRevision", MessageCannotDetermineEbkpRevision)!;
			MessageClearAnnotationsConfirmation = GetTranslation("annotator.messageClearAnnotationsConfirmation", MessageClearAnnotationsConfirmation)!;
			MessageClearAnnotationsSuccess = GetTranslation("annotator.messageClearAnnotationSuccess", MessageClearAnnotationsSuccess)!;
			MessageLanlavikIntermediateApiIsDown = GetTranslation("annotator.messageLanlavikIntermediateApiIsDown", MessageLanlavikIntermediateApiIsDown)!;
			MessageCurrentInstanceNotAnnotated = GetTranslation("annotator.messageCurrentInstanceNotAnnotated", MessageCurrentInstanceNotAnnotated)!;
			MessageCurrentTypeNotAnnotated = GetTranslation("annotator.messageCurrentTypeNotAnnotated", MessageCurrentTypeNotAnnotated)!;
			MessageCustomMappingAlreadyExists = GetTranslation("unifier.customMappingAlreadyExists", MessageCustomMappingAlreadyExists)!;
			MessageCustomPositionAlreadyExists = GetTranslation("unifier.customPositionAlreadyExists", MessageCustomPositionAlreadyExists)!;
			MessageCustomPositionDeleteFailed = GetTranslation("unifier.customPositionDeleteFailed", MessageCustomPositionDeleteFailed)!;
			MessageCustomPositionUpdateFailed = GetTranslation("unifier.customPositionUpdateFailed", MessageCustomPositionUpdateFailed)!;
			MessageDeleteCustomMappingFailed = GetTranslation("unifier.deleteCustomMappingFailed", MessageDeleteCustomMappingFailed)!;
			MessageElementsAreOwnedConfirmation = GetTranslation("annotator.messageElementsAreOwnedConfirmation", MessageElementsAreOwnedConfirmation)!;
			MessageElementsAreOwnedError = GetTranslation("annotator.messageElementsAreOwnedError", MessageElementsAreOwnedError)!;
			MessageElementsCannotBeAnnotated = GetTranslation("annotator.messageElementsCannotBeAnnotated", MessageElementsCannotBeAnnotated)!;
			MessageElementIsOwnedError = GetTranslation("annotator.messageElementIsOwnedError", MessageElementIsOwnedError)!;
			MessageExportMissingAnnotations = GetTranslation("export.messageExportMissingAnnotations", MessageExportMissingAnnotations)!;
			MessageFinishExportConfirmation = GetTranslation("export.messageFinishExportConfirmation", MessageFinishExportConfirmation)!;
			MessageIfcExportErrors = GetTranslation("ifc.messageIfcExportErrors", MessageIfcExportErrors)!;
			MessageIfcExportFailed = GetTranslation("ifc.messageIfcExportFailed", MessageIfcExportFailed)!;
			MessageIfcExportFinished = GetTranslation("ifc.messageIfcExportFinished", MessageIfcExportFinished)!;
			MessageIfcExportInProgress = GetTranslation("ifc.messageIfcExportInProgress", MessageIfcExportInProgress)!;
			MessageIfcExportPublishFailed = GetTranslation("ifc.messageIfcExportPublishFailed", MessageIfcExportPublishFailed)!;
			MessageInternetConnectionNotAvailable = GetTranslation("general.messageInternetConnectionNotAvailable", MessageInternetConnectionNotAvailable)!;
			MessageIncompleteAccount = GetTranslation("general.messageIncompleteAccount", MessageIncompleteAccount)!;
			MessageInvalidAccount = GetTranslation("general.messageInvalidAccount", MessageInvalidAccount)!;
			MessageIsolationFailed = GetTranslation("annotator.messageIsolationFailed", MessageIsolationFailed)!;
			MessageIsolationModeExitFailed = GetTranslation("annotator.messageIsolationModeExitFailed", MessageIsolationModeExitFailed)!;
			MessageIsolationNotPossible = GetTranslation("annotator.messageIsolationNotPossible", MessageIsolationNotPossible)!;
			MessageLicenseCreationFailed = GetTranslation("general.messageLicenseCreationFailed", MessageLicenseCreationFailed)!;
			MessageLicenseValidationFailed = GetTranslation("general.messageLicenseValidationFailed", MessageLicenseValidationFailed)!;
			MessageLicenseChecking = GetTranslation("general.messageLicenseChecking", MessageLicenseChecking)!;
			MessageLicenseMissing = GetTranslation("general.messageLicenseMissing", MessageLicenseMissing)!;
			MessageLicenseNoSlotsLeft = GetTranslation("general.messageLicenseNoSlotsLeft", MessageLicenseNoSlotsLeft)!;
			MessageLicenseRevoked = GetTranslation("general.messageLicenseRevoked", MessageLicenseRevoked)!;
			MessageLoginSuccessful = GetTranslation("general.messageLoginSuccessful", MessageLoginSuccessful)!;
			MessageLogoutSuccessful = GetTranslation("general.messageLogoutSuccessful", MessageLogoutSuccessful)!;
			MessageModelNotAnnotated = GetTranslation("annotator.messageModelNotAnnotated", MessageModelNotAnnotated)!;
			MessageNoActiveView = GetTranslation("annotator.messageNoActiveView", MessageNoActiveView)!;
			MessageNewVersionAvailable = GetTranslation("general.messageNewVersionAvailable", MessageNewVersionAvailable)!;
			MessageNoElementsSelected = GetTranslation("annotator.messageNoElementsSelected", MessageNoElementsSelected)!;
			MessageNoServiceSelected = GetTranslation("annotator.messageNoServiceSelected", MessageNoServiceSelected)!;
			MessagePleaseWait = GetTranslation("general.messagePleaseWait", MessagePleaseWait)!;
			MessagePositionDeleteConfirmation = GetTranslation("general.messagePositionDeleteConfirmation", MessagePositionDeleteConfirmation)!;
			MessagePositionDescriptionInvalidLength = GetTranslation("general.messagePositionDescriptionInvalidLength", MessagePositionDescriptionInvalidLength)!;
			MessagePositionDescriptionIsEmpty = GetTranslation("general.messagePositionDescriptionIsEmpty", MessagePositionDescriptionIsEmpty)!;
			// The post-export result texts come from export keys and the pre-export result texts
			// from annotator keys, though both groups are declared side by side.
			MessagePostExportAttributeNotValid = GetTranslation("export.resultEbkpAttributeNotValid", MessagePostExportAttributeNotValid)!;
			MessagePostExportCheckError = GetTranslation("annotator.messagePostExportCheckError", MessagePostExportCheckError)!;
			MessagePostExportEbkpDoesNotExist = GetTranslation("export.resultEbkpDoesNotExist", MessagePostExportEbkpDoesNotExist)!;
			MessagePostExportEbkpDescriptionDoesNotMatch = GetTranslation("export.resultEbkpDescriptionDoesNotMatch", MessagePostExportEbkpDescriptionDoesNotMatch)!;
			MessagePreExportCategoryNotValid = GetTranslation("annotator.resultCategoryNotValid", MessagePreExportCategoryNotValid)!;
			MessagePreExportCodeNotValid = GetTranslation("annotator.resultCodeNotValid", MessagePreExportCodeNotValid)!;
			MessagePreExportDescriptionNotValid = GetTranslation("annotator.resultDescriptionNotValid", MessagePreExportDescriptionNotValid)!;
			MessagePreExportEditionNotValid = GetTranslation("annotator.resultEditionNotValid", MessagePreExportEditionNotValid)!;
			MessagePreExportEditionDateNotValid = GetTranslation("annotator.resultEditionDateNotValid", MessagePreExportEditionDateNotValid)!;
			MessagePreExportServiceNotValid = GetTranslation("annotator.resultServiceNotValid", MessagePreExportServiceNotValid)!;
			MessagePreExportValidationFailed = GetTranslation("annotator.messagePreExportValidationFailed", MessagePreExportValidationFailed)!;
			MessageRefineSearch = GetTranslation("general.messageRefineSearch", MessageRefineSearch)!;
			MessageCadHostVersionOutdated = GetTranslation("general.messageCadHostVersionOutdated", MessageCadHostVersionOutdated)!;
			MessageServiceNotSpecified = GetTranslation("general.messageServiceNotSpecified", MessageServiceNotSpecified)!;
			MessageTooManyResults = GetTranslation("general.messageTooManyResults", MessageTooManyResults)!;
			MessageUnableToActivate3DView = GetTranslation("annotator.messageUnableToActivatae3DView", MessageUnableToActivate3DView)!;
			MessageUnableToAnnotateInstance = GetTranslation("annotator.messageUnableToAnnotateInstance", MessageUnableToAnnotateInstance)!;
			MessageUnableToAnnotateType = GetTranslation("annotator.messageUnableToAnnotateType", MessageUnableToAnnotateType)!;
			MessageUnableToAuthorizeRequest = GetTranslation("general.messageUnableToAuthorizeRequest", MessageUnableToAuthorizeRequest)!;
			MessageUnableToCalculateLicense = GetTranslation("general.messageUnableToCalculateLicense", MessageUnableToCalculateLicense)!;
			MessageUnableToConsumeLicense = GetTranslation("general.messageUnableToConsumeLicense", MessageUnableToConsumeLicense)!;
			// The two creation-failure messages are fetched under keys worded as creation failed,
			// unlike the property names' unable-to-create wording.
			MessageUnableToCreateCustomMapping = GetTranslation("unifier.customMappingCreationFailed", MessageUnableToCreateCustomMapping)!;
			MessageUnableToCreateCustomPosition = GetTranslation("unifier.customPositionCreationFailed", MessageUnableToCreateCustomPosition)!;
			MessageUnableToLaunchEbkpManager = GetTranslation("unifier.unableToLaunchManager", MessageUnableToLaunchEbkpManager)!;
			MessageUnableToLaunchEbkpAnnotator = GetTranslation("annotator.unableToLaunchAnnotator", MessageUnableToLaunchEbkpAnnotator)!;
			MessageUnableToLaunchEbkpVisualizer = GetTranslation("annotator.unableToLaunchVisualizer", MessageUnableToLaunchEbkpVisualizer)!;
			MessageUnableToLoadLanguages = GetTranslation("general.messageUnableToLoadLanguages", MessageUnableToLoadLanguages)!;
			MessageUnableToLoadTranslations = GetTranslation("general.messageUnableToLoadTranslations", MessageUnableToLoadTranslations)!;
			MessageUnableToLoadLevel4Positions = GetTranslation("unifier.messageUnableToLoadLevel4Positions", MessageUnableToLoadLevel4Positions)!;
			MessageUnableToLogin = GetTranslation("general.messageUnableToLogin", MessageUnableToLogin)!;
			MessageUnableToRegister = GetTranslation("general.messageUnableToRegister", MessageUnableToRegister)!;
			MessageUnableToReleaseCustomerLicense = GetTranslation("general.messageUnableToReleaseCustomerLicense", MessageUnableToReleaseCustomerLicense)!;
			MessageUnableToRetrieveArticles = GetTranslation("unifier.messageUnableToRetrieveArticles", MessageUnableToRetrieveArticles)!;
			MessageUnableToRetrieveCatalog = GetTranslation("unifier.messageUnableToRetrieveCatalog", MessageUnableToRetrieveCatalog)!;
			MessageUnableToRetrieveMapping = GetTranslation("unifier.messageUnableToRetrieveMapping", MessageUnableToRetrieveMapping)!;
			MessageUnableToRetrieveServices = GetTranslation("unifier.messageUnableToRetrieveServices", MessageUnableToRetrieveServices)!;
			MessageUnableToRetrievePositionData = GetTranslation("unifier.messageUnableToRetrievePositionData", MessageUnableToRetrievePositionData)!;
			MessageUnableToRetrieveUserInfo = GetTranslation("general.messageUnableToRetrieveUserInfo", MessageUnableToRetrieveUserInfo)!;
			MessageUnableToPersistRegistrationInfo = GetTranslation("general.messageUnableToPersistRegistrationInfo", MessageUnableToPersistRegistrationInfo)!;
			MessageUnableToSaveLanguagePreferences = GetTranslation("general.messageUnableToSaveLanguagePreferences", MessageUnableToSaveLanguagePreferences)!;
			MessageUnableToSearchPositions = GetTranslation("unifier.messageUnableToSearchPositions", MessageUnableToSearchPositions)!;
			MessageUnableToSwitch3DViewExport = GetTranslation("unifier.messageUnableToSwitch3DViewExport", MessageUnableToSwitch3DViewExport)!;
			MessageUnableToSwitch3DViewForObserve = GetTranslation("unifier.messageUnableToSwitch3DViewForObserve", MessageUnableToSwitch3DViewForObserve)!;
			MessageUnableToSynchronizeCustomerData = GetTranslation("general.messageUnableToSynchronizeCustomerData", MessageUnableToSynchronizeCustomerData)!;
			MessageValidatingEbkpAnnotationsInProgress = GetTranslation("annotator.statusValidatingEbkpAnnotations", MessageValidatingEbkpAnnotationsInProgress)!;
			MessageValidatingExportedIfcFileInProgress = GetTranslation("ifc.messageValidatingExportedIfcFileInProgress", MessageValidatingExportedIfcFileInProgress)!;
			MessageWorksharingNotSupported = GetTranslation("unifier.messageWorksharingNotSupported", MessageWorksharingNotSupported)!;
			PageAboutApplicationTitle = GetTranslation("about.pageAboutApplicationTitle", PageAboutApplicationTitle)!;
			PositionSelectorDialogTitle = GetTranslation("unifier.positionSelectorDialogTitle", PositionSelectorDialogTitle)!;
			ProgressFormTitle = GetTranslation("general.progressFormTitle", ProgressFormTitle)!;
			RibbonPanelTitle = GetTranslation("general.ribbonPanelTitle", RibbonPanelTitle)!;
			SettingsFormTitle = GetTranslation("general.settingsFormTitle", SettingsFormTitle)!;
			// The discarded reads below change no property. Their only effect is GetTranslation's
			// side effect: when a user is signed in, each key missing from the map is registered
			// with the service under its built-in text. The key is cached locally when
			// registration succeeds or the service says it already exists. Reading ProgrammedBy
			// does the same for its own key.
			_ = ProgrammedBy;
			// The version key falls back to the plugin version exposed by Application rather than
			// to a Strings text.
			_ = GetTranslation(Constants.Version, Application.PluginVersion);
			// These literal keys begin with a labels segment. Whether GetTranslation wraps them
			// again depends on whether they already start with Constants.PrefixLabels, the value
			// it compares against.
			_ = GetTranslation("labels.LabelAnnotationStatus", Strings.LabelAnnotationStatus);
			_ = GetTranslation("labels.LabelCategory", Strings.LabelCategory);
			_ = GetTranslation("labels.LabelCodeListValidation", Strings.LabelCodeListValidation);
			_ = GetTranslation("labels.LabelConflict", Strings.LabelConflict);
			_ = GetTranslation("labels.LabelCpsIfcAnnotator", Strings.LabelCpsIfcAnnotator);
			_ = GetTranslation("labels.LabelDescription", Strings.LabelDescription);
			_ = GetTranslation("labels.LabelEbkpDescription", Strings.LabelEbkpDescription);
			_ = GetTranslation("labels.LabelEbkpDescriptionUnknown", Strings.LabelEbkpDescriptionUnknown);
			_ = GetTranslation("labels.LabelEbkpNumber", Strings.LabelEbkpNumber);
			_ = GetTranslation("labels.LabelEdition", Strings.LabelEdition);
			// These keys come from Constants rather than literals. Their exact text, and therefore
			// whether they get prefixed, is defined there.
			_ = GetTranslation(Constants.MessageCannotLinkElementsToEbkpNumber, Strings.MessageCannotLinkElementsToEbkpNumber);
			_ = GetTranslation(Constants.MessageCreateCustomPositionQuestion, Strings.MessageCreateCustomPositionQuestion);
			_ = GetTranslation(Constants.MessageCustomerCodeNotAssigned, Strings.MessageCustomerCodeNotAssigned);
			_ = GetTranslation(Constants.MessageFilterByBCodeEmpty, Strings.MessageFilterByBCodeEmpty);
			_ = GetTranslation(Constants.MessageNoMappingFound, Strings.MessageNoMappingFound);
			_ = GetTranslation(Constants.MessageOnlyFileExtensionAllowed, Strings.MessageOnlyFileExtensionAllowed);
			_ = GetTranslation(Constants.MessageOnlyFileExtensionsAllowed, Strings.MessageOnlyFileExtensionsAllowed);
			_ = GetTranslation(Constants.MessageOutdatedLanlavikIntermediateApiVersion, Strings.MessageOutdatedLanlavikIntermediateApiVersion);
			_ = GetTranslation(Constants.MessageUnableToPersistEbkpPosition, Strings.MessageUnableToPersistEbkpPosition);
			_ = GetTranslation(Constants.TitleColor, Strings.TitleColor);
			_ = GetTranslation(Constants.UnableToDownloadUpdate, Strings.UnableToDownloadUpdate);
			// Reports only whether the fetch succeeded. It says nothing about how many keys were
			// found, kept at fallback, or registered during the refresh.
			return result;
		}

		/// <summary>
		/// Resolves one text in a fixed order. It normalizes the key and returns a cached map value
		/// if one exists. With no fallback it returns a not-found marker; with no signed-in user it
		/// returns the fallback. Otherwise it registers the fallback with the service, caches it on
		/// success or on an already-exists reply, and returns it. translationKey must not be null,
		/// since StartsWith is called on it first. With a non-null fallback, the result is either a
		/// map value or that fallback.
		/// </summary>
		public static string? GetTranslation(string translationKey, string? fallbackText = null, bool addPrefix = true)
		{
			// The single ampersand evaluates both operands but still acts as a logical AND.
			// Wrapping happens only when addPrefix is true and the key does not already begin with
			// PrefixLabels, so an already prefixed key is never wrapped twice. Example:
			// general.appName with addPrefix true becomes PrefixLabels, then general.appName, then
			// Point, joined together; with addPrefix false it stays general.appName.
			if (!translationKey.StartsWith(Constants.PrefixLabels) & addPrefix)
			{
				translationKey = Constants.PrefixLabels + translationKey + Constants.Point;
			}

			// The lookup uses the normalized key, so cached and registered entries share one form.
			// A hit returns the stored text even when a fallback was supplied, and the service is
			// not contacted.
			if (Translations.ContainsKey(translationKey))
			{
				return Translations[translationKey];
			}

			// When the fallback fails the IsNull check, there is nothing to register. The caller
			// receives the normalized key followed by the not-found marker, nothing is cached, and
			// the service is not contacted, so every later call with this key repeats this path.
			if (fallbackText.IsNull())
			{
				return translationKey + Constants.NotFound;
			}

			// When CurrentUser fails the IsNull check, the fallback is returned without caching. A
			// later call made after sign-in therefore still gets the chance to register the key.
			if (Application.LanlavikService.CurrentUser.IsNull())
			{
				return fallbackText;
			}

			// Registers the normalized key with the fallback both as its text and as the entry for
			// the EN language constant. The response is read right away, so during Load each
			// missing key costs one service request before the next property is processed.
			var response = Application.LanlavikService.CreateTranslation(translationKey, fallbackText, new() { [Constants.EN] = fallbackText });
			
			if (response.Success)
			{
				// Caching the new entry makes the next lookup of this key hit the map instead of
				// sending another request. Add cannot meet a duplicate here, because the map
				// lookup above missed this key and nothing in between adds it.
				Translations.Add(translationKey, fallbackText);
			}
			else if (response.Message.NotEmpty() && response.Message.Contains(Strings.TranslationAlreadyExists))
			{
				// A failure whose message contains the already-exists text means the service
				// reports that it has the key, so the fallback is cached locally and the request
				// is not repeated. The message passes NotEmpty before Contains is called. Any
				// other failure caches nothing, so the next lookup of this key sends the request
				// again.
				Translations.Add(translationKey, fallbackText);
			}

			// Returned whether or not registration worked, so callers always get displayable text.
			// When an entry was cached, it holds this same fallback rather than any text the
			// service may already store for the key.
			return fallbackText;
		}
	}
}
