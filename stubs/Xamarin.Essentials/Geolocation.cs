// Stand-in for Xamarin.Essentials' Geolocation: the GPS reports the position that the setting
// UNIAPP_UBICACION ("lat,lon") gives; with the setting unset, the GPS is off.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum GeolocationAccuracy
    {
        Medium
    }

    /// <summary>
    /// The accuracy asked for makes no difference to a position that a setting gives.
    /// </summary>
    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy)
        {
        }
    }

    public class Location
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double? Altitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            var ubicacion = Environment.GetEnvironmentVariable("UNIAPP_UBICACION");
            if (string.IsNullOrEmpty(ubicacion))
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            var partes = ubicacion.Split(',');
            return Task.FromResult(new Location
            {
                Latitude = double.Parse(partes[0], CultureInfo.InvariantCulture),
                Longitude = double.Parse(partes[1], CultureInfo.InvariantCulture)
            });
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
    }
}
