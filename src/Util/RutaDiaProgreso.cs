namespace PridaRex.Util
{
    /// <summary>
    /// The states of a route day, as the API's idEstatus numbers them.
    /// </summary>
    public enum RutaDiaProgreso
    {
        Pendiente = 214,
        Iniciada = 215,
        Finalizada = 216
    }
}
