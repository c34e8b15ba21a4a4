/*
 * Handles user sign-up. A photo is taken with the camera or picked from the gallery and stored in
 * User.Foto, with an ImageSource preview. Registrarse checks the form fields in a fixed order and
 * posts the SignUpUser through SignUpModel. Messages are Spanish when the current culture's
 * two-letter language is "es" and English otherwise, except PickPicture, which reads its one
 * message from the app's resource file. A successful registration stores the email, password,
 * client id and a registered flag in Settings, then sets Close to true for the view.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Threading.Tasks;
using System.Resources;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Multilingual;
using Xamarin.Forms;

using GalaSoft.MvvmLight.Command;

using PridaRex.Entities;
using PridaRex.Models;
using PridaRex.Helpers;

namespace PridaRex.ViewModel
{
    public class SignUpViewModel : VellaroViewModelBase
    {
        private bool _close;
        /// <summary>
        /// Set from the view; Registrarse refuses to post while it is false.
        /// </summary>
        public bool AceptoTerminos { get; set; }

        public bool Close
        {
            get { return _close; }
            set
            {
                _close = value;
                RaisePropertyChanged("Close");
            }
        }

        private SignUpUser _user;
        public SignUpUser User
        {
            get { return _user; }
            set
            {
                _user = value;
                RaisePropertyChanged("User");
            }
        }
        private ImageSource _image;

        public ImageSource Image
        {
            get { return _image; }
            set
            {
                _image = value;
                RaisePropertyChanged("Image");
            }
        }
        /// <summary>
        /// Becomes true once a photo has been taken or picked; after the constructor, nothing here
        /// sets it back to false.
        /// </summary>
        private bool _checkPicture;

        public bool CheckPicture
        {
            get { return _checkPicture; }
            set
            {
                _checkPicture = value;
                RaisePropertyChanged("CheckPicture");
            }
        }
        public int IdCliente { get; set; }

        public SignUpViewModel()
        {
            IsLoading = false;
            CheckPicture = false;
            User = new SignUpUser();
        }

        public async Task TakePicture()
        {
            // Initialize is awaited before the camera availability flags are read.
            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {               
                // Any language other than Spanish gets the English text.
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await App.Current.MainPage.DisplayAlert("Error", "No available camera was found", "OK");                    
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Error", "No se encontró una cámara disponible", "OK");
                }
                return;
            }

            // Uses the front camera at small size and quality 90, and does not save the photo to
            // the album.
            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Front,
                CompressionQuality = 90,
                PhotoSize = PhotoSize.Small
            });

            // A null file means no photo came back, and the current photo is left as it was.
            if (file == null)
                return;

            byte[] imageAsBytes;
            using (var memoryStream = new MemoryStream())
            {
                int reintentos = 0;
                // The first copy can give no bytes, which the loop below handles.
                using (Stream fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                imageAsBytes = memoryStream.ToArray();
                // The loop always runs ten passes. A pass that still sees an empty array re-reads
                // the file and waits one second, so the worst case adds about ten seconds.
                // Re-reads append to the same memory stream, which is harmless because this only
                // happens while the stream is still empty.
                while (reintentos < 10)
                {
                    if (imageAsBytes.Count() == 0)
                    {
                        using (Stream fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                        imageAsBytes = memoryStream.ToArray();
                        await Task.Delay(1000);
                    }
                    reintentos++;
                }
                
            }
            // The media file is disposed only after its bytes have been copied out.
            file.Dispose();
            // An empty array can still be stored here after all retries; Registrarse rejects it as
            // no photo.
            User.Foto = imageAsBytes;
            
            // Each read of the source gets a new stream over the photo's bytes, from position zero.
            Image = ImageSource.FromStream(() => new MemoryStream(imageAsBytes));
            // Set even when the photo bytes are empty.
            CheckPicture = true;
        }

        public async Task PickPicture()
        {            
            // The resource lookup uses the culture reported by CrossMultilingual, so this message
            // follows the app's language setting.
            ResourceManager resmgr = new ResourceManager("PridaRex.Resources.AppResources", typeof(TranslateExtension).GetTypeInfo().Assembly);
            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            await CrossMedia.Current.Initialize();
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {                
                await App.Current.MainPage.DisplayAlert("Error", resmgr.GetString("NoPermisos", ci), "OK");                                
                return;
            }

            // Gallery images are requested at medium size with compression quality 30, unlike the
            // camera's small size at 90.
            var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
            {
                PhotoSize = PhotoSize.Medium,
                CompressionQuality = 30
            });

            if (file == null)
                return;

            byte[] imageAsBytes;
            using (var memoryStream = new MemoryStream())
            {
                int reintentos = 0;
                using (Stream fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                imageAsBytes = memoryStream.ToArray();
                // Same retry as the camera path: up to ten re-reads, one second apart, only while
                // no bytes have arrived.
                while (reintentos < 10)
                {
                    if (imageAsBytes.Count() == 0)
                    {
                        using (Stream fileStream = file.GetStream()) fileStream.CopyTo(memoryStream);
                        imageAsBytes = memoryStream.ToArray();
                        await Task.Delay(1000);
                    }
                    reintentos++;
                }

            }
            file.Dispose();
            User.Foto = imageAsBytes;

            // As with the camera path, each read of the source gets a fresh stream positioned at
            // the start of the bytes.
            Image = ImageSource.FromStream(()=> new MemoryStream(imageAsBytes));
            CheckPicture = true;
        }

        public async Task Registrarse()
        {
            // Checks run in a fixed order and stop at the first failure, so each attempt shows at
            // most one alert.
            if (string.IsNullOrWhiteSpace(User.Nombres))
            {
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es"){
                    await Application.Current.MainPage.DisplayAlert("Error", "The name is necessary.", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "El nombre es obligatorio.", "OK");
                }
                return;
            }
            if (string.IsNullOrWhiteSpace(User.ApellidoPaterno))
            {
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "The surname is necessary", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "El apellido es obligatorio", "OK");
                }
                return;
            }
            if (string.IsNullOrWhiteSpace(User.Correo))
            {
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "The e-mail is necessary", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "El correo es obligatorio", "OK");
                }
                return;
            }
            if (string.IsNullOrWhiteSpace(User.TelefonoMovil))
            {
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "The Mobile number is necessary", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "El campo Teléfono es obligatorio", "OK");
                }
                return;
            }
            // A date of today or later is rejected, because hoy is today at midnight. Any time on
            // the day before passes, while today at midnight or any later moment fails.
            if (User.FechaNacimiento != null)
            {
                var hoy = DateTime.Now.Date;
                if (User.FechaNacimiento > hoy || User.FechaNacimiento == hoy)
                {
                    if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "The Birth Date field cannot be equal to or greater than the current date.", "OK");
                    }
                    else
                    {
                        await Application.Current.MainPage.DisplayAlert("Error", "El campo Fecha Nacimiento no puede ser igual o mayor a la fecha actual.", "OK");
                    }
                    return;
                }
            }
            else
            {
                // A missing date shows the same message as a future date.
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "The Birth Date field cannot be equal to or greater than the current date.", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "El campo Fecha Nacimiento no puede ser igual o mayor a la fecha actual.", "OK");
                }
                return;
            }
            if (string.IsNullOrWhiteSpace(User.Direccion))
            {
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "The Address field cannot be empty.", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "El campo Dirección no puede quedar vacio", "OK");
                }
                return;
            }
            // Null and zero-length photos both count as missing, which covers the empty result the
            // picture methods can store.
            if (User.Foto == null || User.Foto.Length == 0)
            {                
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "The Take photo field cannot be empty.", "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", "El campo Tomar Foto no puede quedar vacio", "OK");
                }
                return;
            }
            if (!AceptoTerminos)
            {                
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "You must accept the terms and conditions.", "OK");                    
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Información", "Debe aceptar los términos y condiciones.", "OK");
                }
                return;
            }
            
            // The client id is fixed to 1 before posting and is later copied into Settings.
            User.IdCliente = 1;

            // IsLoading stays true until the post and its alert finish, and is cleared in both
            // outcomes.
            IsLoading = true;
            var model = new SignUpModel();
            var result = await model.PostAsync(User);
            if (result.Error)
            {
                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {                    
                    // The result carries separate English and Spanish error descriptions, chosen
                    // by the same language test.
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescriptionEn, "OK");
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Error", result.ErrorDescription, "OK");
                }
            }
            else
            {
                // Settings are written only after a successful post, before the confirmation
                // alert.
                Settings.Registrado = true;
                Settings.User = User.Correo;
                Settings.Password = User.Password;
                Settings.IdCliente = User.IdCliente;

                if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
                {
                    await Application.Current.MainPage.DisplayAlert("Info", "An email will be sent to your email address to confirm your registration", "OK");

                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert("Correcto", "Se enviara un email a su direccion de correo para confirmar su registro", "OK");
                }
                // Set after the alert has been dismissed, since DisplayAlert is awaited.
                this.Close = true;
            }
            IsLoading = false;
        }

        #region Commands

        /// <summary>
        /// A new command is built on each read of the property. The answer is compared with the
        /// option text in the active language. Cancel, or closing the sheet without a choice,
        /// matches neither option and does nothing.
        /// </summary>
        public RelayCommand TakePictureCommand => new RelayCommand(async () =>
        {
            var opciones = new[] { "Camara", "Galeria" };
            var options = new[] { "Camera", "Gallery" };
            string answer = "";
            if (CrossMultilingual.Current.CurrentCultureInfo.TwoLetterISOLanguageName != "es")
            {
                answer = await App.Current.MainPage.DisplayActionSheet("How do you want to continue?", "Cancel", null, options);
                if (answer=="Camera")
                {
                    await TakePicture();
                }else if(answer=="Gallery")
                {
                    await PickPicture();
                }
            }
            else
            {
                answer = await App.Current.MainPage.DisplayActionSheet("¿Como desea continuar?", "Cancelar", null, opciones);
                if (answer == "Camara")
                {
                    await TakePicture();
                }
                else if (answer == "Galeria")
                {
                    await PickPicture();
                }
            }
        });

        /// <summary>
        /// Registrarse is awaited, so its validation alerts and the post run in order within a
        /// single command call.
        /// </summary>
        public RelayCommand RegistrarseCommand => new RelayCommand(async () =>
        {
            await Registrarse();
        });

        #endregion
    }
}
