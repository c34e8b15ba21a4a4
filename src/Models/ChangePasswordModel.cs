using PridaRex.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    class ChangePasswordModel
    {
        private const string ApiControllerName = "ChangePasswordApi";

        /// <summary>
        /// The new password goes in the query string and the posted body is the JSON for null.
        /// </summary>
        public async Task<RootObject<bool>> PostAsync(string password)
        {
            ModelBase<bool> model = new ModelBase<bool>(ApiControllerName);

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "password", password }
            };
            return await model.PostAsync(null, parameters);
        }
    }
}
