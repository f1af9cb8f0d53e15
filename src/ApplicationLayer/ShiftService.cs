/*
 * Builds an HTML shift report for a user and emails it. SendShiftReport calls BuildShiftReport,
 * which joins three sections, each built as its own HtmlDocument and turned into a string. The
 * sections are a shift header, a table of active birds with weight gains, and the answers from the
 * user's last checklist. Shift and checklist values come from GetLastShift and GetLastCheckList,
 * which are called again at each use. Every use has a fallback for when they return null.
 */
using System;
using IncuBird.Infrastructure;
using IncuBird.Infrastructure.Repositories;
using IncuBird.Domain.Model;
using System.Globalization;
using IncuBird.Infrastructure.Email.HTML;

namespace IncuBird.ApplicationLayer
{
	public class ShiftService
    {
        public void SendShiftReport(SystemUser user)
        {
            var data = BuildShiftReport(user);
            // The subject names the user, and the HTML from BuildShiftReport is the message body.
            Infrastructure.Email.EmailHelper.SendEmail(string.Format("Incubird Shift Report [User: {0}]", user.Name), data);
        }

        private string BuildShiftReport(SystemUser user)
        {
            var htmlDoc = new Infrastructure.Email.HTML.HtmlDocument();
            htmlDoc.AddHeaderText(BuildEmailHeader(user));
            htmlDoc.AddBody(BuildEmailBodyForBirds(user));
            // The header is added first and the two bodies in this order, so birds appear above
            // the checklist.
            htmlDoc.AddBody(BuildEmailBodyForChecklist(user));
            return htmlDoc.ToString ();
        }

        private string BuildEmailHeader(SystemUser user)
        {
            var htmlDoc = new Infrastructure.Email.HTML.HtmlDocument();

            var header = new HtmlRow() { RowBackColor = HtmlRow.RowBackColorEnum.Gray };
            header.AddHeader("Shift Details");
            htmlDoc.AddRow(header);

            var row = new HtmlRow();
            row.AddColumn(string.Format("User: {0}", user.Name));
            htmlDoc.AddRow(row);

            var shiftStartRow = new HtmlRow();
            // Without a last shift the start shows "Unknown". Times use the invariant culture, so
            // the format does not depend on server locale.
            shiftStartRow.AddColumn(string.Format("Shift Start: {0}", user.GetLastShift() == null ? "Unknown" : user.GetLastShift().StartTime.ToString(CultureInfo.InvariantCulture)));
            htmlDoc.AddRow(shiftStartRow);

            var shiftEndRow = new HtmlRow();
            // When the shift has no end time yet, no column is added, but the empty row is still
            // appended below.
            if (user.GetLastShift() != null && user.GetLastShift().EndTime.HasValue)
                shiftEndRow.AddColumn(string.Format("Shift End: {0}", user.GetLastShift() == null ? "Unknown" : user.GetLastShift().EndTime.Value.ToString(CultureInfo.InvariantCulture)));

            htmlDoc.AddRow(shiftEndRow);

            return htmlDoc.ToString();
        }

        private string BuildEmailBodyForBirds(SystemUser user)
        {
            var htmlDoc = new Infrastructure.Email.HTML.HtmlDocument();

            var header = new HtmlRow() { RowBackColor = HtmlRow.RowBackColorEnum.Gray };
            header.AddHeader("Birds");
            header.AddColumn("Ring number", "Parents cage number ","Sub species","Weight","Weight gained in shift","Weight gained in last 7 days");
            htmlDoc.AddRow(header);

            var birdService = new BirdService();
            foreach (var bird in birdService.GetAllActiveBirds())
            {

                // Without a last shift the gain is 0. For example, a shift started at 08:00 with
                // no end time measures from 08:00 to now.
                var weightGainedInShift = user.GetLastShift() == null ? 0 : bird.GetWeightGainedForPeriod(user.GetLastShift().StartTime, user.GetLastShift().EndTime ?? DateTime.Now);
                // The window always starts seven days before now and ends at the shift's end time,
                // or now if there is none. For a shift that ended yesterday evening, the window
                // runs from seven days ago to that evening.
                var weightGained7Days = bird.GetWeightGainedForPeriod(DateTime.Now.AddDays(-7), user.GetLastShift()?.EndTime ?? DateTime.Now);

                var row = new HtmlRow();
                // The fourth cell, under "Weight", holds the last feeding's weight, or "0" when
                // the bird has no feeding.
                row.AddColumn(bird.RingNumber, bird.ParentsCageNumber.ToString(), bird.SubSpecies.SubSpeciesDescription, bird.LastFeeding == null ? "0" : bird.LastFeeding.Weight.ToString(), weightGainedInShift.ToString(), weightGained7Days.ToString());
                htmlDoc.AddRow(row);
            }

            return htmlDoc.ToString();
        }

        private string BuildEmailBodyForChecklist(SystemUser user)
        {
            var htmlDoc = new Infrastructure.Email.HTML.HtmlDocument();

            var header = new HtmlRow() { RowBackColor = HtmlRow.RowBackColorEnum.Gray };
            // The header names the user of the next shift, or states that no one confirmed when
            // there is no checklist or the name is empty.
            var newShiftName = user.GetLastCheckList() == null || string.IsNullOrEmpty(user.GetLastCheckList().NewShiftUserName) ? "New shift did not confirm the checklist" : user.GetLastCheckList().NewShiftUserName;
            // The title carries a raw markup break so the new-shift line shows on its own line in
            // the header.
            var title = string.Format("Checklist </br>New Shift: {0}", newShiftName);
            header.AddHeader(title);
            header.AddColumn("Question", "Answer");
            htmlDoc.AddRow(header);

            // Without a checklist, the section is just the header row.
            if (user.GetLastCheckList () == null)
            {
                return htmlDoc.ToString();
            }

           foreach (var item in user.GetLastCheckList().UserChecklistItems)
            {
                var row = new HtmlRow();
                // The answer cell is produced by the item's ToString.
                row.AddColumn(item.Question, item.ToString());
                htmlDoc.AddRow(row);
            }

           return htmlDoc.ToString();
        }
	}
}
