/*
 * Fetches, through ModelBase, the string the NecesidadesApi controller returns for a route day
 * and, optionally, one of its points.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PridaRex.Entities;

namespace PridaRex.Models
{
    public class NeceisadesModel
    {
        private const string ApiControllerName = "NecesidadesApi";

        public async Task<RootObject<string>> GetAsync(long idRutaDia, long? idRutaDiaPunto = null)
        {
            ModelBase<string> model = new ModelBase<string>(ApiControllerName);
            // A null idRutaDiaPunto is still sent, as an empty "idRutaDiaPunto=" query value.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "idRutaDia", idRutaDia },
                    { "idRutaDiaPunto", idRutaDiaPunto}
            };
            return await model.GetAsync(parameters);
        }

    }
}
