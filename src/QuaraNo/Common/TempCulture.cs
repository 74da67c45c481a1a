/*
 * Applies a culture to CultureInfo.CurrentCulture and CurrentUICulture for the length of a using
 * block and restores both afterwards, so culture-dependent formatting inside the block follows the
 * chosen culture.
 */
using System.Globalization;

namespace QuaraNo.Common
{
    /// <summary>
    /// Switches the current thread's culture and UI culture until disposed, then restores the
    /// previous ones.
    /// </summary>
    public sealed class TempCulture : IDisposable
    {
        private readonly CultureInfo _previousCulture;
        private readonly CultureInfo _previousUICulture;
        private bool _disposed;

        public TempCulture(CultureInfo culture)
        {
            _previousCulture = CultureInfo.CurrentCulture;
            _previousUICulture = CultureInfo.CurrentUICulture;

            // A null culture leaves both cultures unchanged, and Dispose still restores the
            // captured ones.
            if (culture != null)
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = culture;
            }
        }

        public void Dispose()
        {
            // A second Dispose does nothing, so the captured cultures are restored only once.
            if (_disposed) return;
            _disposed = true;

            CultureInfo.CurrentCulture = _previousCulture;
            CultureInfo.CurrentUICulture = _previousUICulture;
        }
    }
}
