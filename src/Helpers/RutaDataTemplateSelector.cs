using PridaRex.Entities;
using Xamarin.Forms;

namespace PridaRex.Helpers
{
    /// <summary>
    /// RutasPage's rows: a card with IdRutaDia is a route day, any other a corporate service.
    /// </summary>
    public class RutaDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RutaTemplate { get; set; }
        public DataTemplate ServicioTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is RutaDiaCard ruta && ruta.IdRutaDia > 0 ? RutaTemplate : ServicioTemplate;
        }
    }
}
