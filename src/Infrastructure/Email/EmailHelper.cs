/*
 * Sends HTML email through SMTP, reading addresses, server and credentials from system parameters
 * via ConfigHelper; each read opens its own database session. The short SendEmail overload loads
 * the sender and a semicolon-separated recipient list and passes them to the full overload. The
 * full overload builds the MailMessage, adds credentials when configured and reports the outcome
 * as a SendEmailResult instead of throwing. HtmlDocument and HtmlRow produce HTML table text: each
 * row renders its own cells, and the document wraps header text, rows, body text and footer text
 * in one html page.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using IncuBird.Infrastructure.Helpers;
using log4net;

namespace IncuBird.Infrastructure.Email
{
    public class EmailHelper
    {
        /// <summary>
        /// One logger is shared by all calls; failures in the full SendEmail overload are written
        /// to it.
        /// </summary>
        private static ILog _Logger = LogManager.GetLogger(typeof(EmailHelper));

        public static SendEmailResult SendEmail(string subject, string body)
        {
            string fromAddress = ConfigHelper.GetConfigParameterAsString("MailSettings.FromAddress");
            string recipients = ConfigHelper.GetConfigParameterAsString("System.EmailRecipients");

            // Empty entries from stray semicolons stay in the array and are dropped by the other
            // overload; for example, "a;;b;" splits into four entries, of which two are used.
            // These configuration reads sit outside any try block, so their exceptions reach the
            // caller.
            string[] recipientsArray = recipients.Split(';');

            return SendEmail(subject, body, fromAddress, recipientsArray);
        }

        /// <summary>
        /// Any exception, whether from configuration, address parsing or sending, is caught, logged
        /// and returned as a failed result whose Message is the exception text. Success returns an
        /// empty message.
        /// </summary>
        public static SendEmailResult SendEmail(string subject, string body, string fromAddress, params string[] recipients)
        {
            try
            {
                string smtpServer = ConfigHelper.GetConfigParameterAsString("MailSettings.SMTP");

                using MailMessage mail = new MailMessage();

                foreach (string recipient in recipients)
                {
                    // Null or empty recipients are skipped, not added as addresses.
                    if (!String.IsNullOrEmpty(recipient))
                    {
                        mail.To.Add(recipient);
                    }
                }

                mail.From = new MailAddress(fromAddress);
                mail.Subject = subject;
                mail.Body = body;
                // The body is sent as HTML, matching the markup that HtmlDocument and HtmlRow
                // produce.
                mail.IsBodyHtml = true;

                using SmtpClient smtp = new SmtpClient(smtpServer);

                // Convert.ToBoolean accepts "true" or "false" in any letter case and yields false
                // for null. Any other text throws, and the catch below reports that as a failed
                // result.
                bool isAuthenticating = Convert.ToBoolean(ConfigHelper.GetConfigParameterAsString("MailSettings.IsAuthenticating"));
                //if smtp authentication is required
                if (isAuthenticating)
                {
                    string userName = ConfigHelper.GetConfigParameterAsString("MailSettings.UserName");
                    string password = ConfigHelper.GetConfigParameterAsString("MailSettings.Password");

                    NetworkCredential networkCredential = new NetworkCredential(userName, password);
                    // Default credentials are turned off so that only the configured user name and
                    // password are used.
                    smtp.UseDefaultCredentials = false;
                    smtp.Credentials = networkCredential;
                }

                // Both the message and the client are disposed when the try block is left, whether
                // sending succeeds or throws.
                smtp.Send(mail);

                return new SendEmailResult(true, "");
            }
            catch (Exception e)
            {
                _Logger.Error("The following error occurred during SendEmail: " + e.ToString());

                return new SendEmailResult(false, e.ToString());
            }
        }

    }

    #region Html Document Helper

    namespace HTML
    {
        /// <summary>
        /// Accumulates header, body and footer text plus rows, and builds the markup only in
        /// ToString.
        /// </summary>
        public class HtmlDocument
        {
            private List<HtmlRow> m_Rows;
            private string m_HeaderText;
            private string m_FooterText;
            private string m_Body;

            public HtmlDocument()
            {
                this.m_Rows = new List<HtmlRow>();
            }

            public void AddHeaderText(string text)
            {
                // Text is appended, not replaced, so repeated calls concatenate. The first call
                // appends to a null field, which string concatenation treats as empty.
                this.m_HeaderText += text;
            }

            public void AddFooterText(string text)
            {
                this.m_FooterText += text;
            }

            public void AddRow(HtmlRow row)
            {
                this.m_Rows.Add(row);
            }

            public void AddBody(string body)
            {
                this.m_Body += body;
            }

            /// <summary>
            /// Renders header text and a line break, then a table holding every row in insertion
            /// order followed by the body text, then a break and the footer. Parts never set render
            /// as nothing.
            /// </summary>
            public override string ToString()
            {
                var sb = new System.Text.StringBuilder();
                
                sb.Append("<html><body>");
                sb.Append(this.m_HeaderText).Append("<br/>");
                sb.Append("<table>");

                foreach (var row in this.m_Rows)
                {
                    sb.Append(row.ToString());
                }
                
                // Body text is written inside the table, after the rows and before the closing
                // tag.
                sb.Append(this.m_Body);

                sb.Append("</table>").Append("<br/>");

                sb.Append(this.m_FooterText);
                sb.Append("</body></html>");


                return sb.ToString();
            }
        }
    }

    namespace HTML
    {
        /// <summary>
        /// One table row whose cells are plain strings; cells that parse as integers are
        /// right-aligned and formatted with thousand separators.
        /// </summary>
        public class HtmlRow
        {
            List<string> m_Columns;
            string _Header;

            public enum RowBackColorEnum
            {
                None,
                Gray
            }

            /// <summary>
            /// Gray adds a light gray bgcolor to the data row and to its header row; None adds
            /// nothing.
            /// </summary>
            public RowBackColorEnum RowBackColor { get; set; }

            public HtmlRow()
            {
                this.m_Columns = new List<string>();
            }

            public void AddColumn(string value)
            {
                this.m_Columns.Add(value);
            }

            /// <summary>
            /// Appends each value in order as its own cell.
            /// </summary>
            public void AddColumn(params string[] values)
            {
                foreach (string value in values)
                {
                    this.m_Columns.Add(value);
                }
            }

            public void AddHeader(string header)
            {
                // Only one header is kept; a later call replaces the earlier one.
                this._Header = header;
            }

            public override string ToString()
            {
                var sb = new System.Text.StringBuilder();

                if (!String.IsNullOrEmpty(this._Header))
                {
                    // A header is emitted as its own full-width row before the data row, spanning
                    // as many columns as the row holds; for example, with three columns its cell
                    // gets colspan 3.
                    sb.AppendFormat("{0}<td align=\"left\" colspan=\"{1}\">{2}</td></tr>",  this.GetStartingRowTag(), this.m_Columns.Count, this._Header); ;
                }

                sb.Append(this.GetStartingRowTag());
                foreach (var c in this.m_Columns)
                {
                    string column = c;

                    // For example, "1234" is right-aligned and shown as "1,234" in a culture using
                    // comma grouping, while "12.5" or plain text stays left-aligned and unchanged.
                    // A null cell counts as a number and shows as 0, because Convert.ToInt32 turns
                    // null into 0.
                    bool isNumber = this.IsNumber(c);

                    sb.Append("<td");

                    if (isNumber)
                    {
                        sb.Append(" align=\"right\"");
                    }

                    sb.Append(">");
                    
                    if (isNumber) 
                    {
                        column = StringHelper.FormatToThousandSeparator(c);

                    }

                    sb.Append(column).Append("</td>");
                }
                sb.Append("</tr>");
                return sb.ToString();
            }

            /// <summary>
            /// Builds the opening tr tag, adding the gray background only when RowBackColor is
            /// Gray.
            /// </summary>
            private string GetStartingRowTag()
            {
                var sb = new System.Text.StringBuilder();
                sb.Append("<tr ");
                if (this.RowBackColor == RowBackColorEnum.Gray)
                {
                    sb.Append(" bgcolor=\"#E0E0E0\"");
                }
                sb.Append(">");

                return sb.ToString();
            }

            /// <summary>
            /// A value counts as a number when Convert.ToInt32 accepts it, meaning an integer
            /// within the Int32 range. Values that overflow or don't parse return false.
            /// </summary>
            private bool IsNumber(string value)
            {
                try
                {
                    Convert.ToInt32(value);

                    return true;
                }
                catch
                {
                    return false;
                }
            }

            private string GetEmptyColumns(int number)
            {
                var sb = new System.Text.StringBuilder();
                for (int i = 0; i < number - 1; i++)
                {
                    sb.Append("<td></td>");
                }

                return sb.ToString();
            }
        }
    }

    #endregion Html Document Helper 
}
