using CefSharp.Wpf;
using Lanlavik.Revit.LannoVik.Chromium;
using Lanlavik.Revit.LannoVik.Components;
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class ChromiumPageTests
{
    [Fact]
    public void PageTargetsLoadTheirFrontendPageWithTheQuery()
    {
        var browser = new ChromiumWebBrowser();

        browser.LoadPage(ChromiumPageTarget.CheckoutPage, "?customer=C-1&token=T");
        Assert.Equal($"{Constants.ChromiumFrontendRootUrl}/checkout?customer=C-1&token=T", browser.Address);

        // The panes start on the pages their page targets name.
        browser.LoadPage(ChromiumPageTarget.AboutApplicationPage);
        Assert.Equal(Constants.ProjectInfoDockablePaneURI, browser.Address);
        browser.LoadPage(ChromiumPageTarget.LandingPage);
        Assert.Equal(Constants.AnnotatorDockablePaneURI, browser.Address);
    }
}
