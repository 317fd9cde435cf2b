/*
 * Checks the eBKP helpers: ConvertToFormat turns a dotted code into the form of a catalog format,
 * and IsValidEbkpCodeLevel4 accepts only four-level codes in that form.
 */
using Xunit;

namespace Lanlavik.Revit.LannoVik.Tests;

public class EbkpCodeHelperTests
{
    [Fact]
    public void FormatsAndValidatesLevel4Codes()
    {
        string formatted = EbkpCodeHelper.ConvertToFormat("C.2.1.1", Constants.Ebkp_FLCS2020);

        Assert.Equal("C02.01.01", formatted);
        Assert.True(formatted.IsValidEbkpCodeLevel4(Constants.Ebkp_FLCS2020));
        // FLCS2013E1 drops the dots after the letter but keeps single digits, while FLCS2020 pads
        // each number to two digits.
        Assert.Equal("C2.1.1", EbkpCodeHelper.ConvertToFormat("C.2.1.1", Constants.Ebkp_FLCS2013E1));
        Assert.True(EbkpCodeHelper.IsValidEbkpCodeLevel4("C.2.1.1"));
    }

    [Fact]
    public void RefusesLevel3AndMisformattedCodes()
    {
        Assert.False(EbkpCodeHelper.IsValidEbkpCodeLevel4("C.2.1"));
        Assert.False(EbkpCodeHelper.ConvertToFormat("C.2.1", Constants.Ebkp_FLCS2020).IsValidEbkpCodeLevel4(Constants.Ebkp_FLCS2020));
        Assert.False("C2.1.1".IsValidEbkpCodeLevel4(Constants.Ebkp_FLCS2020));
        Assert.False(EbkpCodeHelper.IsValidEbkpCodeLevel4(null));
        // Text that is not a code comes back unchanged.
        Assert.Equal("eBKP-H", EbkpCodeHelper.ConvertToFormat("eBKP-H", Constants.Ebkp_FLCS2020));
    }
}
