/*
 * Talks to the ParadaConductorApi controller. GetAsync loads the RutaDiaCardPunto for a route day,
 * and PutAsync sends a PUT for one point identified only by the query string.
 */
using PridaRex.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    class ParadaConductorModel
    {
        private const string ApiControllerName = "ParadaConductorApi";

        public async Task<RootObject<RutaDiaCardPunto>> GetAsync(long idRutaDia)
        {

            ModelBase<RutaDiaCardPunto> model = new ModelBase<RutaDiaCardPunto>(ApiControllerName);

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "idRutaDia", idRutaDia }
            };

            return await model.GetAsync(parameters);
        }


        /// <summary>
        /// The PUT body is the serialized null, and the RootObject&lt;int&gt; from ModelBase is
        /// handed back typed as the non-generic RootObject.
        /// </summary>
        public async Task<RootObject> PutAsync(long idRutaDiaPunto)
        {
            ModelBase<int> model = new ModelBase<int>(ApiControllerName);
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                     { "idRutaDiaPunto", idRutaDiaPunto}
             };

            return await model.PutAsync(null, parameters);
        }

    }
}
