/*
 * Wraps a result of type T with success, unauthorized and message fields, and each constructor
 * picks which of them to set.
 */
namespace Welriza.PRINETRA.Entities.Response
{
    public class GenericResponse<T>
    {
        public GenericResponse()
        {
            IsSuccess = true;
            IsUnauthorized = false;
        }

        public GenericResponse(bool isSuccess)
        {
            IsSuccess = isSuccess;
        }

        public GenericResponse(T data)
        {
            IsSuccess = true;
            Data = data;
        }

        /// <summary>
        /// An error message alone marks failure. When T is string, a string argument binds here
        /// rather than to the T constructor.
        /// </summary>
        public GenericResponse(string errorMessage)
        {
            IsSuccess = false;
            ErrorMessage = errorMessage;
        }

        public bool IsSuccess { get; set; }

        public bool ShowMessage { get; set; }

        public string ErrorMessage { get; set; }

        public string SuccessMessage { get; set; }

        public bool IsUnauthorized { get; set; }

        public T Data { get; set; }
    }
}
