/*
 * Sends a PUT to RutaApi with idRutaDia and idEstatus in the query string and a null JSON body;
 * the RootObject<int> result is returned typed as RootObject.
 */
using PridaRex.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class RutaModel
    {
        private const string ApiControllerName = "RutaApi";

        public async Task<RootObject> PutAsync(long idRutaDia, int idEstatus)
        {
            ModelBase<int> model = new ModelBase<int>(ApiControllerName);

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "idRutaDia", idRutaDia},
                    { "idEstatus", idEstatus}
            };

            return await model.PutAsync(null, parameters);
        }

    }
}
