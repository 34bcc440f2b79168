using System.Threading.Tasks;

namespace ValvaFen.Services
{
    /// <summary>
    /// The phone's QR scanner; the platform registers its implementation in DependencyService.
    /// </summary>
    public interface IQrScanService
    {
        /// <summary>
        /// The text of the scanned QR code, or null when the scan is cancelled.
        /// </summary>
        Task<string> ScanAsync();
    }
}
