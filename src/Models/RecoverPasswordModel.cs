/*
 * Posts to the RecoverPasswordApi controller with the given correo value as a query parameter and
 * a null JSON body, and returns a RootObject<bool>.
 */
using PridaRex.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    class RecoverPasswordModel
    {
        private const string ApiControllerName = "RecoverPasswordApi";

        public async Task<RootObject<bool>> PostAsync(string correo)
        {
            ModelBase<bool> model = new ModelBase<bool>(ApiControllerName);

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("correo", correo);
            return await model.PostAsync(null, parameters);
        }
    }
}
