/*
 * Carries the outcome of a send attempt: a success flag, a message text, and an id marked as key
 * through the DataAnnotations Key attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IncuBird.Infrastructure.Email
{
    public class SendEmailResult
    {
        int m_SendEmailResultId;
        bool m_Success;
        string m_Message;


        [Key]
        public int SendEmailResultId
        {
            get { return this.m_SendEmailResultId; }
            set { this.m_SendEmailResultId = value; }
        }

        public bool Success
        {
            get { return this.m_Success; }
            set { this.m_Success = value; }
        }

        public String Message
        {
            get { return this.m_Message; }
            set { this.m_Message = value; }
        }

        public SendEmailResult(bool success, string message)
        {
            this.Success = success;
            this.Message = message;
        }

        /// <summary>
        /// The parameterless constructor leaves Success false and Message null; EmailHelper uses
        /// the two-argument constructor instead.
        /// </summary>
        public SendEmailResult()
        {

        }
    }
}
