/*
 * Collects validation failures and throws them together. Each check method appends a message when
 * its value counts as empty, and AddCustomValidation appends any non-empty message as given.
 * ThrowIfAny, called after the checks, throws one ValidationException listing every message
 * collected so far.
 */
using IncuBird.Infrastructure.Exceptions;
using System.Text;
using System;
using System.Collections.Generic;
namespace IncuBird.Infrastructure
{
    public class ValidationEngine
    {
        /// <summary>
        /// Messages are only ever added, never removed, so an instance reused after ThrowIfAny
        /// still reports its earlier failures.
        /// </summary>
        private readonly List<string> _Validations = new List<string>();

        public void IsNullOrEmpty(string value, string field)
        {
            if (string.IsNullOrEmpty(value))
                _Validations.Add(string.Format("The field '{0}' is not allowed to be empty.", field));
        }
        /// <summary>
        /// Zero counts as empty: 0 is reported, while -1 or 5 pass.
        /// </summary>
        public void IsEmptyInteger(int value, string field)
        {
            if (value == 0)
                _Validations.Add(string.Format("The field '{0}' is not allowed to be empty.", field));
        }
        /// <summary>
        /// Compared against exact zero: 0.0 and -0.0 are reported, 0.0001 passes.
        /// </summary>
        public void IsEmptyDouble(double value, string field)
        {
            if (value == 0)
                _Validations.Add(string.Format("The field '{0}' is not allowed to be empty.", field));
        }
        public void IsEmptyDate(DateTime date, string field)
        {
            // An unset non-nullable DateTime holds DateTime.MinValue, so that value stands for
            // empty.
            if ( date == DateTime.MinValue)
                _Validations.Add(string.Format("The field '{0}' is not allowed to be empty.", field));
        }
        public void IsEmptyDate(DateTime? date, string field)
        {
            // For nullable dates only null is empty; DateTime.MinValue passes this overload.
            if (!date.HasValue)
                _Validations.Add(string.Format("The field '{0}' is not allowed to be empty.", field));
        }
        public void AddCustomValidation(string message)
        {
            // Null or empty messages are dropped, so callers can pass a possibly empty result
            // without checking it first.
            if (!string.IsNullOrEmpty(message))
                _Validations.Add(message);
        }

        public void ThrowIfAny()
        {
            if (_Validations.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                
                foreach (var v in _Validations)
                {
                    // Every message is followed by a newline, the last one included; two failures
                    // A and B give A, newline, B, newline.
                    builder.Append(v).Append(Environment.NewLine);
                }
                throw new ValidationException(builder.ToString());
            }
        }
    }

}
