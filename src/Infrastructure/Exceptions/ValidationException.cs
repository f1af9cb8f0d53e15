/*
 * Derives from the DataAnnotations ValidationException, so handlers catching that base type also
 * catch this one.
 */
namespace IncuBird.Infrastructure.Exceptions
{
    public class ValidationException : System.ComponentModel.DataAnnotations.ValidationException
    {
        public ValidationException(string message) : base(message)
        {
            
        }
    }
}
