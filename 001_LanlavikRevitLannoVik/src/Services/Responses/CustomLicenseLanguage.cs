/*
 * Plain data holder pairing a language string with two integer slot counts; nothing checks that
 * the counts are non-negative.
 */
namespace Lanlavik.Revit.LannoVik.Services.Responses
{
  public class CustomLicenseLanguage
  {
    public string Language { get; set; }

    public int ReservedSlots { get; set; }

    public int FreeSlots { get; set; }
  }
}
