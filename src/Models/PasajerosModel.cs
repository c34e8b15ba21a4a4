/*
 * Loads the passenger list for a route day from the PasajerosApi controller, using a ModelBase GET
 * that also passes the current point id.
 */
using PridaRex.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class PasajerosModel
    {
        private const string ApiControllerName = "PasajerosApi";

        public async Task<RootObject<List<Pasajero>>> GetListAsync(long idRutaDia, long idRutaDiaPuntoActual)
        {

            ModelBase<List<Pasajero>> model = new ModelBase<List<Pasajero>>(ApiControllerName);
            // Both ids are always sent, even when they are zero.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "idRutaDia", idRutaDia },
                    { "idRutaDiaPuntoActual", idRutaDiaPuntoActual}
            };
            return await model.GetAsync(parameters);
        }

    }
}
