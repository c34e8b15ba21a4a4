/*
 * String constants holding FontAwesome code points, meant as Text for FontAwesomeIcon labels,
 * whose FontAwesome font family draws them as glyphs.
 */
namespace PridaRex.Views.Shared
{
    /// <summary>
    /// Glifos de FontAwesome que usa la app.
    /// </summary>
    public static class Icon
    {
        public const string FAUser = "\uf007";
        public const string FABell = "\uf0f3";
        public const string FALaw = "\uf24e";
        public const string FAInfoCircle = "\uf05a";
        public const string FALock = "\uf023";
        public const string FAArrowUp = "\uf062";
        public const string FAArrowDown = "\uf063";
        public const string FAUserPlus = "\uf234";
    }
}
