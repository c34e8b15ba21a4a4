/*
 * Edits a user profile: it loads the profile, lets the user replace the photo from the camera or
 * the gallery, and saves after local checks. Buscar fills User on the UI thread. TakePicture and
 * PickPicture both read the chosen image into a byte array, store it in User.Foto and expose it as
 * Image for display. Guardar validates the required fields and the birth date before posting User.
 * Alert texts come from the AppResources set in the current culture, looked up again in each
 * method.
 */
using PridaRex.Entities;
using PridaRex.Helpers;
using PridaRex.Models;
using PridaRex.Resources;

using System.IO;
using System.Linq;
using System.Threading.Tasks;

using System.Reflection;
using System.Resources;
using System.Globalization;
using System;
using Xamarin.Forms;
using Plugin.Multilingual;
using Plugin.Media;
using Plugin.Media.Abstractions;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace PridaRex.ViewModel
{
    public class PerfilViewModel : VellaroViewModelBase
    {
        private ProfileUser _user;
        public ProfileUser User
        {
            get
            {
                return _user;
            }
            set
            {
                _user = value;
                RaisePropertyChanged("User");
            }
        }
        private ImageSource _image;
        public ImageSource Image
        {
            get
            {
                return _image;
            }
            set
            {
                _image = value;
                RaisePropertyChanged("Image");
            }
        }

        public PerfilViewModel()
        {
            // An empty profile is set first so bindings have an object while the constructor's
            // unawaited Buscar runs.
            User = new ProfileUser();
            Buscar();
        }

        public async Task Buscar()
        {
            IsLoading = true;
            PerfilModel model = new PerfilModel();
            RootObject<ProfileUser> result = await model.GetAsync();
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (result.Error)
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
                else
                {
                    User = result.Result;
                }
                IsLoading = false;
            });
        }

        public async Task TakePicture()
        {
            // Localized texts are read from the embedded AppResources set, in the culture reported
            // by the multilingual plugin.
            ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            // The media plugin must be initialized before its availability flags are read.
            await CrossMedia.Current.Initialize();
            // A missing camera or missing photo support ends the method after a localized alert,
            // leaving the current photo unchanged.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NoCamara", ci), "OK");
                return;
            }

            // Front camera, medium size, compression quality 30, and the photo is not saved to the
            // device album.
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Front,
                CompressionQuality = 30,
                PhotoSize = PhotoSize.Medium,
            });

            // A null file means no photo was returned, e.g. the capture was cancelled, and nothing
            // changes.
            if (file == null)
                return;

            byte[] imageAsBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                int cont = 0;
                using (Stream fileStream = file.GetStream()) fileStream.CopyTo(ms);
                imageAsBytes = ms.ToArray();
                // The loop always makes ten passes but only rereads and waits while the bytes are
                // still empty, so the worst case is ten rereads of one second each. E.g. the first
                // read is empty, the reread on pass 0 yields data and waits one second, and the
                // other nine passes do nothing. Rereads append to ms, which is still empty at that
                // point, so the array holds just the new bytes; if all reads stay empty, an empty
                // array is stored.
                while (cont < 10)
                {
                    if (imageAsBytes.Count() == 0)
                    {
                        using (Stream fileStream = file.GetStream()) fileStream.CopyTo(ms);
                        imageAsBytes = ms.ToArray();
                        await Task.Delay(1000);
                    }
                    cont++;
                }
            }
            // The media file is released only after its bytes have been copied out; User.Foto then
            // carries the photo to the next save.
            file.Dispose();
            User.Foto = imageAsBytes;
            // The factory hands back a new stream over the photo's bytes every time it is called.
            Image = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
        }

        public async Task PickPicture()
        {
            ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            await CrossMedia.Current.Initialize();
            // Only gallery support is checked here, because the photo is picked, not taken.
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NoPermisos", ci), "OK");
                return;
            }

            // Medium size and quality 30, the same settings the camera path uses.
            MediaFile file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 30
            });

            if (file == null)
                return;

            byte[] imageAsBytes;
            using (MemoryStream ms = new MemoryStream())
            {
                int cont = 0;
                using (Stream fileStream = file.GetStream()) fileStream.CopyTo(ms);
                imageAsBytes = ms.ToArray();
                // Same bounded reread as in TakePicture: at most ten one-second waits while the
                // copy stays empty.
                while (cont < 10)
                {
                    if (imageAsBytes.Count() == 0)
                    {
                        using (Stream fileStream = file.GetStream()) fileStream.CopyTo(ms);
                        imageAsBytes = ms.ToArray();
                        await Task.Delay(1000);
                    }
                    cont++;
                }
            }
            file.Dispose();
            User.Foto = imageAsBytes;
            Image = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
        }

        /// <summary>
        /// Each read of the property builds a new command that awaits Guardar.
        /// </summary>
        public RelayCommand GuardarCommand
        {
            get => new RelayCommand(async () =>
            {
                await Guardar();
            });
        }

        public async Task Guardar()
        {
            ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            // Checks run in this order and stop at the first failure: Nombres, ApellidoPaterno,
            // FechaNacimiento, Direccion.
            if (string.IsNullOrWhiteSpace(User.Nombres))
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NombreObligatorio", ci), "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(User.ApellidoPaterno))
            {
                await Application.Current.MainPage.DisplayAlert("Error", resmgr.GetString("ApellidoObligatorio", ci), "OK");
                return;
            }

            DateTime hoy = DateTime.Now.Date;

            // The birth date must be earlier than today's midnight. Today or any later date is
            // rejected, and so is any time later today, since hoy has no time part; a date from
            // yesterday passes.
            if (User.FechaNacimiento > hoy || User.FechaNacimiento == hoy)
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("FechaIncorrecta", ci), "OK");
                return;
            }

            if (string.IsNullOrWhiteSpace(User.Direccion))
            {
                await Application.Current.MainPage.DisplayAlert(resmgr.GetString("Error", ci), resmgr.GetString("AgregarDireccion", ci), "OK");
                return;
            }
            // IsLoading is raised only after validation has passed, so a failed check never leaves
            // the busy state on.
            IsLoading = true;
            PerfilModel model = new PerfilModel();
            // Unlike in Buscar, the result is handled directly after the await, not through
            // Device.BeginInvokeOnMainThread.
            RootObject<long> result = await model.PostAsync(User);
            if (result.Error)
            {
                await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert("Info", resmgr.GetString("GuardadoExito", ci), "OK");
            }
            IsLoading = false;
        }

    }
}
