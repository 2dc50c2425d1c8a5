/*
 * Message and member name for one validation failure.
 */
namespace Configuration.Validation
{
    public class ValidationErrorData
    {
        public string ErrorMessage { get; set; }
        public string FieldName { get; set; }
    }
}
