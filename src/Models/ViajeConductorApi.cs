/*
 * Posts a list of passenger board/alight records to the ViajeConductorApi controller and returns
 * the list of longs it answers with.
 */
using System;
using System.Collections.Generic;
using PridaRex.Entities;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    class ViajeConductorApi
    {
        const string ApiControllerName = "ViajeConductorApi";
        public async Task<RootObject<List<long>>> PostAsync(List<PasajeroSubeBaja> pasajeros)
        {
            // The generic argument sets the type that ModelBase's result is read into.
            var modelBase = new ModelBase<List<long>>(ApiControllerName);
            return await modelBase.PostAsync(pasajeros);
        }  
    }
}
