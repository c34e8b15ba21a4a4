/*
 * Posts to ServicioCorporativoApi with all six values as query parameters and a null JSON body,
 * and returns a RootObject<bool>.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PridaRex.Entities;

namespace PridaRex.Models
{
    public class ServicioCorporativoModel
    {
        private const string ApiControllerName = "ServicioCorporativoApi";

        public async Task<RootObject<bool>> PostAsync(long idTransporte, long idServicio, double latitud, double longitud, string direccion)
        {
            ModelBase<bool> model = new ModelBase<bool>(ApiControllerName);

            // Values pass through Convert.ToString, so latitude and longitude follow the device's
            // current culture: under a Spanish culture, 19.4 becomes "19,4". isConductor is always
            // sent as "True".
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "idTransporte", idTransporte },
                    { "idServicio", idServicio },
                    { "latitud", latitud },
                    { "longitud", longitud },
                    { "direccion", direccion },
                    { "isConductor", true }
            };
            return await model.PostAsync(null, parameters);
        }

    }
}
