/*
 * Application-side callbacks: receive a ValidationResult and supply the SWIDs.
 */
namespace Pridelio.Shared
{
    public interface IApplicationSharedAction
    {
        void LicenseValidationResult(ValidationResult result);
        string[] GetSWIDs();
    }
}
