namespace PridaRex.Views.PlacesSearchBar
{
    /// <summary>
    /// The kind of place the suggestions are limited to (the service's types filter).
    /// </summary>
    public enum PlaceType
    {
        All,
        Geocode,
        Address,
        Establishment
    }

    public enum GoogleAPILanguage
    {
        Spanish_Spain,
        French,
        English
    }

    /// <summary>
    /// The components filter of the search, e.g. "country:mx".
    /// </summary>
    public class Components
    {
        readonly string _components;

        public Components(string components)
        {
            _components = components;
        }

        public override string ToString() => _components;
    }

    static class PlacesCodes
    {
        public static string Code(this GoogleAPILanguage language)
        {
            switch (language)
            {
                case GoogleAPILanguage.Spanish_Spain: return "es";
                case GoogleAPILanguage.French: return "fr";
                default: return "en";
            }
        }

        public static string Code(this PlaceType type) => type.ToString().ToLowerInvariant();
    }
}
