/*
 * Wraps the CalificacionConductorApi controller through ModelBase. GetAsync fetches the pending
 * ratings list and PostAsync sends one rating. ModelBase adds the bearer token and turns failures
 * into a RootObject with Error set.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Resources;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PridaRex.Entities;
using PridaRex.Helpers;

namespace PridaRex.Models
{
    public class CalificacionModel
    {
        private const string ApiControllerName = "CalificacionConductorApi";

        public async Task<RootObject<List<CalificacionPendiente>>> GetAsync()
        {

            ModelBase<List<CalificacionPendiente>> model = new ModelBase<List<CalificacionPendiente>>(ApiControllerName);
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            return await model.GetAsync(parameters);
        }

        public async Task<RootObject<int>> PostAsync(long idRutaCliente, int calificacion, string comentarios)
        {
            ModelBase<int> model = new ModelBase<int>(ApiControllerName);
            // The rating travels only in the query string; the JSON body is the serialized null.
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "idRutaCliente", idRutaCliente }, { "calificacion", calificacion }, { "comentarios", comentarios } };
            return await model.PostAsync(null, parameters);
        }

    }
}
