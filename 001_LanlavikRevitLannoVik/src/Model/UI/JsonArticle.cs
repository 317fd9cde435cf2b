/*
 * Property bag holding a title and a content string.
 */
using System;

namespace Lanlavik.Revit.LannoVik.Model.UI;

public class JsonArticle
{
    public String Title { get; set; }
    public String Content { get; set; }

    public JsonArticle()
    {

    }
}
