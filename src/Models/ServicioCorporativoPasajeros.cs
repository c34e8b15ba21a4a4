/*
 * Sends a corporate-service trip to the ServicioCorporativoViajeApi controller by POST and returns
 * the integer result wrapped in RootObject.
 */
using System;
using PridaRex.Entities;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class ServicioCorporativoPasajeros
    {
        const string ApiControllerName = "ServicioCorporativoViajeApi";
        public async Task<RootObject<int>> PostAsync(ServicioCorporativoViaje viaje)
        {
            // Each call builds a fresh ModelBase bound only to this controller name.
            var modelBase = new ModelBase<int>(ApiControllerName);
            return await modelBase.PostAsync(viaje);
        }  
    }
}
