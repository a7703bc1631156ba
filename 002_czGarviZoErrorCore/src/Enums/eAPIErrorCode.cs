/*
 * Error codes for an API save response; 0 names no code.
 */
namespace cz.GarviZo.Error.Core.Enums {
    public enum eAPIErrorCode {
        SecureConnectionRequired = 1,
        InvalidLicense = 2,
        LicenseIsMissing = 3,
        InternalServerError = 4,
    }
}
