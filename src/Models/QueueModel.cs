/*
 * Sends the pending PasajeroSubeBaja records kept in Settings to the server when there is a token
 * and internet access, then removes the records the server confirmed. Settings.ProcessQueue marks
 * a run in progress, so overlapping calls skip the work. Before the records are read or removed,
 * Settings.PasajeroSubeBajaPendienteBlock is polled every 500 ms, so those steps wait while it is
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PridaRex.Entities;
using Xamarin.Essentials;

namespace PridaRex.Models
{
    public class QueueModel
    {
        public async void Process()
        {
            if (!string.IsNullOrWhiteSpace(Settings.Token)
            && !Settings.ProcessQueue)
            {
                // The flag is set before the first await, so a call made during this run sees it
                // and returns at once. It is cleared at the end even when nothing was sent.
                Settings.ProcessQueue = true;

                NetworkAccess current = Connectivity.NetworkAccess;

                if (current == NetworkAccess.Internet)
                {
                    if (!Settings.PasajeroSubeBajaPendienteBlock)
                    {
                        List<PasajeroSubeBaja> lista = new List<PasajeroSubeBaja>();
                        while (true)
                        {
                            if (!Settings.PasajeroSubeBajaPendienteBlock)
                            {
                                lista = Settings.GetPasajeroSubeBaja();
                                break;
                            }
                            await Task.Delay(500);
                        }

                        if (lista.Any())
                        {
                            ViajeConductorApi model = new ViajeConductorApi();
                            var res = await model.PostAsync(lista);
                            if (!res.Error)
                            {
                                while (true)
                                {
                                    if (!Settings.PasajeroSubeBajaPendienteBlock)
                                    {
                                        // Only records whose IdRutaCliente appears in the returned
                                        // Result are removed; the rest stay queued for the next
                                        // run.
                                        List<PasajeroSubeBaja> eliminar = lista.Where(x => res.Result.Contains(x.IdRutaCliente)).ToList();
                                        Settings.RemovePasajeroSubeBaja(eliminar);
                                        break;
                                    }
                                    await Task.Delay(500);
                                }
                            }
                        }
                    }
                }

                Settings.ProcessQueue = false;
            }
        }

    }
}
