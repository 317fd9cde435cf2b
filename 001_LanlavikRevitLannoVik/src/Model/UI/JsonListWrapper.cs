namespace Lanlavik.Revit.LannoVik.Model.UI;

// Wraps a list so that the page receives a JSON object ({ "items": [...] }) instead of a bare array.
public class JsonListWrapper<T>
{
    public T Items { get; set; }

    public JsonListWrapper(T items)
    {
        Items = items;
    }
}
