using PridaRex.Entities;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    class ChangePasswordModel
    {
        private const string ApiControllerName = "ChangePasswordApi";

        /// <summary>
        /// The new password is posted as the JSON body, a string, and never goes in the URL.
        /// </summary>
        public async Task<RootObject<bool>> PostAsync(string password)
        {
            ModelBase<bool> model = new ModelBase<bool>(ApiControllerName);

            return await model.PostAsync(password);
        }
    }
}
