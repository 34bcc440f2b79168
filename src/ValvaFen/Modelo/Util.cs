using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ValvaFen.Modelo
{
    /// <summary>
    /// The encryption that the portal's Login.aspx?Id=…&amp;Id1=… links and the events' QR codes
    /// use: AES with one key shared by the app and its services. The output is base64 with '-'
    /// and '_' for '+' and '/' and no '=', so it stands unescaped in a URL's query.
    /// </summary>
    public static class Util
    {
        static readonly byte[] Clave = Encoding.UTF8.GetBytes("UniApp.ValvaFen.Clave.Compartida");

        public static string Encrypt(string texto)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Clave;
                aes.GenerateIV();
                using (var salida = new MemoryStream())
                {
                    salida.Write(aes.IV, 0, aes.IV.Length);
                    using (var cifrado = new CryptoStream(salida, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var datos = Encoding.UTF8.GetBytes(texto);
                        cifrado.Write(datos, 0, datos.Length);
                    }
                    return Convert.ToBase64String(salida.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                }
            }
        }

        /// <summary>
        /// The text that Encrypt made, or "" for text that it cannot decrypt.
        /// </summary>
        public static string Decrypt(string texto)
        {
            try
            {
                var base64 = texto.Replace('-', '+').Replace('_', '/');
                var datos = Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
                using (var aes = Aes.Create())
                {
                    aes.Key = Clave;
                    var iv = new byte[16];
                    Array.Copy(datos, iv, iv.Length);
                    aes.IV = iv;
                    var claro = aes.CreateDecryptor().TransformFinalBlock(datos, iv.Length, datos.Length - iv.Length);
                    return Encoding.UTF8.GetString(claro);
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
