/*
 * Posts to RutasConductorApi through ModelBase with the JSON literal null as the body, and returns
 * the list of RutaDiaCard items from the response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using PridaRex.Entities;

namespace PridaRex.Models
{
    public class RutaBusquedaModel
    {
        private const string ApiControllerName = "RutasConductorApi";

        public async Task<RootObject<List<RutaDiaCard>>> PostAsync()
        {
            ModelBase<List<RutaDiaCard>> model = new ModelBase<List<RutaDiaCard>>(ApiControllerName);
            return await model.PostAsync(null);
        }

    }
}
