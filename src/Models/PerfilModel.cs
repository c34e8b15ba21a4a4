/*
 * Reads and saves the user profile at ProfileApi through ModelBase. POST sends the ProfileUser as
 * the JSON body and returns a long; GET sends no parameters.
 */
using Newtonsoft.Json;
using PridaRex.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class PerfilModel
    {
        private const string ApiControllerName = "ProfileApi";

        public async Task<RootObject<long>> PostAsync(ProfileUser user)
        {
            ModelBase<long> model = new ModelBase<long>(ApiControllerName);
            return await model.PostAsync(user);
        }

        public async Task<RootObject<ProfileUser>> GetAsync()
        {
            ModelBase<ProfileUser> model = new ModelBase<ProfileUser>(ApiControllerName);
            // An empty dictionary makes ModelBase build the URI without a "?".
            var parameters = new Dictionary<string, object>();
            return await model.GetAsync(parameters);
        }

    }
}
