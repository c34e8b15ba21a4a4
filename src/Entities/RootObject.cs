namespace PridaRex.Entities
{
    /// <summary>
    /// Envoltura de toda respuesta del API: error, sus textos en español e inglés y el total de páginas.
    /// </summary>
    public class RootObject
    {
        public bool Error { get; set; }
        public string ErrorDescription { get; set; }
        public string ErrorDescriptionEn { get; set; }
        public int TotalPages { get; set; }
    }

    public class RootObject<T> : RootObject
    {
        public T Result { get; set; }
    }
}
