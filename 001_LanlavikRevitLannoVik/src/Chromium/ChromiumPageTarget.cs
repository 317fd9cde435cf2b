/*
 * Lists the pages that can be shown in the Chromium view as nineteen enum values, numbered from
 * zero in declaration order, so inserting or reordering members changes any stored number.
 */
namespace Lanlavik.Revit.LannoVik.Chromium
{
    public enum ChromiumPageTarget
    {
        LandingPage,
        PreLoginPage,
        AnnotationSettingsPage,
        AnnotatorPage,
        PositionDialogPage,
        VisualizerPage,
        ExportIssuesResolverPage,
        SettingsPage,
        LicenseInfoPage,
        AboutApplicationPage,
        HelpViewerPage,
        EbkpGuidePage,
        SuccessPage,
        ExporterPage,
        CheckoutPage,
        ErrorPage,
        LoginPage,
        LogoutPage,
        CustomerDetailsPage
    }
}
