using Pridelio.ActivationTool.Exceptions;
using Pridelio.Shared;

namespace Pridelio.ActivationTool.Extensions
{
    internal static class ValidationResultExtensions
    {
        /// <summary>
        /// Turns the result into a failure that carries the exception's codes and message.
        /// </summary>
        internal static void InitValidationResultFromException(this ValidationResult validationResult, ErrorCodeException ex)
        {
            validationResult.Result = false;
            validationResult.ErrorCode = ex.ErrorCode;
            validationResult.ErrorSubCode = ex.ErrorSubCode;
            validationResult.ErrorMessage = ex.Message;
        }
    }
}
