/*
 * Reads notifications from the NotificacionesApi controller through ModelBase. GetListAsync
 * fetches a paged list and GetAsync fetches one notification by id; both send GET requests with
 * query-string parameters.
 */
using PridaRex.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PridaRex.Models
{
    public class NotificacionesModel
    {
        private const string ApiControllerName = "NotificacionesApi";

        /// <summary>
        /// With the defaults, the request carries page=0&amp;pageSize=10.
        /// </summary>
        public async Task<RootObject<List<Entities.Notificaciones>>> GetListAsync(int page = 0, int pageSize = 10)
        {

            ModelBase<List<Entities.Notificaciones>> model = new ModelBase<List<Entities.Notificaciones>>(ApiControllerName);

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                    { "page", page },
                    { "pageSize", pageSize},
            };
            return await model.GetAsync(parameters);
        }

        /// <summary>
        /// This uses the same controller as the list; only the idNotificacion parameter tells the
        /// two requests apart.
        /// </summary>
        public async Task<RootObject<Entities.Notificacion>> GetAsync(long idNotificacion)
        {
            ModelBase<Notificacion> model = new ModelBase<Notificacion>(ApiControllerName);
            Dictionary<string, object> param = new Dictionary<string, object>() {
                    { "idNotificacion", idNotificacion },
            };
            return await model.GetAsync(param);
        }

    }
}
