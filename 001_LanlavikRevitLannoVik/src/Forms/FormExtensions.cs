/*
 * Shows a WinForms form modelessly, then brings it to the front.
 */
using System.Windows.Forms;

namespace Lanlavik.Revit.LannoVik.Forms
{
    public static class FormExtensions
    {
        public static void ShowAndActivate(this Form form)
        {
            form.Show();
            form.Activate();
        }
    }
}
