/*
 * Exceptions for validation failures. One wraps a message and a cause; the other turns an Entity
 * Framework DbEntityValidationException into a readable message and a flat list of ValidationError
 * entries, one for each failed property.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Text;

namespace ValvoTec.Core.Exceptions
{
    public class ValidationException : Exception
    {
        private readonly string _message;

        public ValidationException(string message, Exception exception) : base(message, exception)
        { }

        /// <summary>
        /// The message gets two leading blank lines and one header line per failing entity, naming
        /// its type and state; the individual property errors go only to ValidationErrors. The
        /// other constructor leaves ValidationErrors null.
        /// </summary>
        public ValidationException(DbEntityValidationException innerException) : base(null, innerException)
        {
            ValidationErrors = new List<ValidationError>();
            if (innerException != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine();
                sb.AppendLine();

                foreach (var eve in innerException.EntityValidationErrors)
                {
                    sb.AppendLine(string.Format("- Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", eve.Entry.Entity.GetType().FullName, eve.Entry.State));

                    foreach (var ve in eve.ValidationErrors)
                    {
                        ValidationError validationError = new ValidationError(ve.PropertyName, ve.ErrorMessage);
                        ValidationErrors.Add(validationError);
                    }
                }
                sb.AppendLine();

                _message = sb.ToString();
            }            
        }

        /// <summary>
        /// Falls back to the base message when no text was built, as with the first constructor or
        /// a null inner exception; in that second case the base holds the default Exception text.
        /// </summary>
        public override string Message =>string.IsNullOrEmpty(_message) ? base.Message : _message;

        public List<ValidationError> ValidationErrors { get; set; }
    }

    public class ValidationError
    {
        public string PropertyName { get; set; }
        public string Error { get; set; }

        public ValidationError(string propertyName, string error)
        {
            PropertyName = propertyName;
            Error = error;
        }
    }
}
