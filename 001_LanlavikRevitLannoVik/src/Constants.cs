using TortaDex.Revit.Logging;

namespace Lanlavik.Revit.LannoVik
{
    public static class Constants
    {
        // The backend used by the service client; App.config selects it (Application.SetupEnvironment).
        public static EnvironmentType Environment { get; set; } = EnvironmentType.Production;

        public const string LanlavikApiProductionUrl = "https://lannovik.example/API";
        public const string LanlavikApiDevelopmentUrl = "https://dev.lannovik.example/API";
        public const string LanlavikApiTestingUrl = "https://test.lannovik.example/API";
        // The backend stand-in on this machine (stubs/LanlavikServer).
        public const string LanlavikApiLocalUrl = "http://127.0.0.1:5080";

        public static string LanlavikApiUrl => Environment switch
        {
            EnvironmentType.Development => LanlavikApiDevelopmentUrl,
            EnvironmentType.Testing => LanlavikApiTestingUrl,
            EnvironmentType.Local => LanlavikApiLocalUrl,
            _ => LanlavikApiProductionUrl
        };

        public const string ChromiumFrontendRootUrl = "https://app.lannovik.example";
        public const string AnnotatorDockablePaneURI = ChromiumFrontendRootUrl + "/landing";
        public const string VisualizerDockablePaneURI = ChromiumFrontendRootUrl + "/landing";
        public const string ProjectInfoDockablePaneURI = ChromiumFrontendRootUrl + "/about-application";
        public const string AnnotatorDockablePaneGUID = "5f2c8a1e-7b3d-4e6f-9a0b-1c2d3e4f5a61";
        public const string VisualizerDockablePaneGUID = "5f2c8a1e-7b3d-4e6f-9a0b-1c2d3e4f5a62";
        public const string ProjectInfoDockablePaneGUID = "5f2c8a1e-7b3d-4e6f-9a0b-1c2d3e4f5a63";

        public const string LanlavikUrl = "https://www.lannovik.example";
        public const string TortaDexUrl = "https://www.tortadex.example";
        public const string LanlavikShopTermsUrl = "https://shop.lannovik.example/terms";

        public const string ApiKey = "lannovik-revit";
        public const string PluginLannoVik = "LannoVik-Revit";
        public const int PluginRevisionNumber = 1;

        public const string LanlavikPluginAuthRefreshTokenEndpoint = "/toolset/api/v1/plugin/auth/refresh";
        public const string LanlavikGetCustomerDataEndpoint = "/toolset/api/v1/customers/me";
        public const string LanlavikGetCustomerLicenseEndpoint = "/toolset/api/v1/customers/license";
        public const string LanlavikUseCustomerLicenseEndpoint = "/toolset/api/v1/customers/license/use";
        public const string LanlavikReleaseCustomerLicenseEndpoint = "/toolset/api/v1/customers/license/release";
        public const string LanlavikGetServicesEndpoint = "/toolset/api/v1/servicecatalogs/services";
        public const string LanlavikGetPluginLanguagesEndpoint = "/toolset/api/v1/localization/languages";
        public const string LanlavikGetTranslationsEndpoint = "/toolset/api/v1/localization/translations";
        public const string LanlavikCreateTranslationsEndpoint = "/toolset/api/v1/localization/translations";
        public const string LanlavikGetArticleListEndpoint = "/toolset/api/v1/knowledgebase/categories/";
        public const string LanlavikGetPluginVersionsEndpoint = "/toolset/api/v1/plugins/versions";

        // Plugin languages (registry value, backend "language" parameter); the shop items are the same codes.
        public const string DefaultEnglish = "en-GB";
        public const string DefaultGerman = "de-CH";
        public const string DefaultFrench = "fr-CH";
        public const string DefaultItalian = "it-CH";
        public const string LanlavikShopItemIdEnglish = DefaultEnglish;
        public const string LanlavikShopItemIdGerman = DefaultGerman;
        public const string LanlavikShopItemIdFrench = DefaultFrench;
        public const string LanlavikShopItemIdItalian = DefaultItalian;
        public const string EN = "en";

        // The two eBKP services (AnnotationCatalogType): the keys of the category-mapped positions.
        public const string EbkpHServiceName = "eBKP-H";
        public const string EbkpTServiceName = "eBKP-T";

        public const string LanlavikServiceParameterName = "eBKP Service";
        public const string LanlavikCategoryParameterName = "eBKP Category";
        public const string LanlavikEbkpCodeParameterName = "eBKP Code";
        public const string LanlavikEbkpDescriptionParameterName = "eBKP Description";
        public const string LanlavikVersionYearParameterName = "eBKP Version Year";
        public const string LanlavikRevisionDateParameterName = "eBKP Revision Date";

        public const string EbkpRevisionSchemaName = "EbkpModelRevision";
        public const string Ebkp_FLCS2020 = "FLCS2020";
        public const string Ebkp_FLCS2013E1 = "FLCS2013E1";

        // Translation keys and their parts.
        public const string PrefixLabels = "labels.";
        public const string Point = ".";
        public const string NotFound = " (not found)";
        public const string Version = "Version";
        public const string ProgrammedBy = "ProgrammedBy";
        public const string TitleColor = "TitleColor";
        public const string UnableToDownloadUpdate = "UnableToDownloadUpdate";
        public const string MessageCannotLinkElementsToEbkpNumber = "MessageCannotLinkElementsToEbkpNumber";
        public const string MessageCreateCustomPositionQuestion = "MessageCreateCustomPositionQuestion";
        public const string MessageCustomerCodeNotAssigned = "MessageCustomerCodeNotAssigned";
        public const string MessageFilterByBCodeEmpty = "MessageFilterByBCodeEmpty";
        public const string MessageNoMappingFound = "MessageNoMappingFound";
        public const string MessageOnlyFileExtensionAllowed = "MessageOnlyFileExtensionAllowed";
        public const string MessageOnlyFileExtensionsAllowed = "MessageOnlyFileExtensionsAllowed";
        public const string MessageOutdatedLanlavikIntermediateApiVersion = "MessageOutdatedLanlavikIntermediateApiVersion";
        public const string MessageUnableToPersistEbkpPosition = "MessageUnableToPersistEbkpPosition";

        // IFC export and the post-export check.
        public const string LanlavikIdentifierPrefix = "EBKP";
        public const string IfcClassificationSource = "https://www.ebkp.example/ebkp";
        public const string IfcClassificationLocation = "https://www.ebkp.example/ebkp/catalogue";
        public const string IfcUserDefinedPsetJB13DataFileName = "Resources/LanlavikUserDefinedPsets.txt";
        public const string LanlavikCommonLibraryName = "Revit.IFC.Common";
        public const string DllExtension = ".dll";
        public const string FILE_SUFFIX_IFC = ".ifc";
        public const string FILE_SUFFIX_IFC_COMPRESSED = ".ifczip";
        public const string FILE_SUFFIX_IFC_COMPRESSED_GZIP = ".ifc.gz";
        public const string IFC_EXPORT_INFIX_TEMP = "-temp";
        public const string IFC_EXPORT_INFIX_SEPARATOR = "-";
        public const string IFC_EXPORT_INFIX_LHS = "ExportLinkId";
        public const string IFC_EXPORT_INFIX_RHS = "ExportLinkFileName";
        public const string IFC_EXPORT_LINK = "ExportingLinks";
        public const string IFC_EXPORT_MULTIPLEFILES = "NumberOfExportedLinkInstances";
        public const string IFC_STORE_GUID_OVERRIDE = "LANLAVIK_IFC_STORE_GUID";
        public const string EbkpClassificationSource = "rServiceName";
        public const string EbkpClassificationLocation = "rLocation";
        public const string EbkpClassificationEdition = "rVersionYear";
        public const string EbkpClassificationEditionDate = "rRevisionDate";
        public const string EbkpClassificationName = "rEbkpCode";
        public const string EbkpClassificationReferenceName = "rEbkpDescription";
        public static readonly string[] AllowedCommonNamecValues = { "Level", "Grid", "Room", "Space", "Opening" };
    }
}
