/*
 * Two user shapes with the same personal fields and the photo as raw bytes. ProfileUser holds
 * profile data with a required birth date. SignUpUser adds IdCliente and Password for
 * registration.
 */
using System;

namespace PridaRex.Entities
{
    public class ProfileUser
    {
        public string Nombres { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Correo { get; set; }
        public string TelefonoMovil { get; set; }
        public DateTime FechaNacimiento { get; set; }
        public string Direccion { get; set; }
        public byte[] Foto { get; set; }
    }

    public class SignUpUser
    {
        public int IdCliente { get; set; }
        public string Nombres { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Correo { get; set; }
        public string Password { get; set; }
        public string TelefonoMovil { get; set; }
        /// <summary>
        /// Nullable, so sign-up data can be sent without a birth date, unlike ProfileUser.
        /// </summary>
        public DateTime? FechaNacimiento { get; set; }
        public string Direccion { get; set; }
        public byte[] Foto { get; set; }
    }
}
