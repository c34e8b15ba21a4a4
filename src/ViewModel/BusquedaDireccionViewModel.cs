/*
 * Empty view model for address search; it only inherits the loading and enabled state from its
 * base class.
 */
using GalaSoft.MvvmLight.Command;
using Plugin.Multilingual;
using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Views;
using Xamarin.Forms;

namespace PridaRex.ViewModel
{
    public class BusquedaDireccionViewModel : VellaroViewModelBase
    {
        public BusquedaDireccionViewModel()
        {

        }
    }
}
