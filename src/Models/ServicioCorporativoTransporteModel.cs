/*
 * Fetches one TransporteServicio through ModelBase from the ServicioCorporativoTransporteApi
 * controller, given the transport record's numeric id.
 */
using PridaRex.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class ServicioCorporativoTransporteModel
    {
        const string ApiControllerName = "ServicioCorporativoTransporteApi";
        public async Task<RootObject<TransporteServicio>> GetTransporteAsync(long idServicioCorporativoTransporte)
        {
            var modelBase = new ModelBase<TransporteServicio>(ApiControllerName);
            // The key is passed to GetAsync exactly as spelled, so it has to keep matching the
            // parameter name the controller expects.
            var param = new Dictionary<string, object>()
            {
                { "idServicioCorporativoTransporte", idServicioCorporativoTransporte }
            };

            return await modelBase.GetAsync(param);
        }
    }
}
